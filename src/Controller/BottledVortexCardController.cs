/*
 * Implements a card whose play first destroys the card itself. It then offers the owner's hand and
 * discard pile together as candidates for destroying two cards. Finally, the owner draws one card.
 * All three steps run in that order within one coroutine, each started through the game
 * controller.
 */
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using Handelabra.AeonsEnd.Engine.Model;
using Handelabra.AeonsEnd.Engine.Controller;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class BottledVortexCardController : PlayerCardController
    {
        public BottledVortexCardController(GameController gameController, PlayerCard playerCard)
            : base(gameController, playerCard)
        {
        }

        public override IEnumerator Play()
        {
            // "Destroy this card."
            GameAction action = GameController.DestroyCard(this, this, MageController);
            // destroyCoroutine is reused for each later step, including the draw, so only its name
            // ties it to destroying.
            IEnumerator destroyCoroutine = GameController.DoAction(action);
            GameController.ExhaustCoroutine(destroyCoroutine);
            yield return GameController.StartCoroutine(destroyCoroutine);

            // "Destroy 2 cards in your hand or discard."
            IEnumerable<CardController> cards = OwnerMageController.Hand.CardControllers.Union(OwnerMageController.Discard.CardControllers);
            // The candidates are the LINQ Union of hand and discard, so a card controller present
            // in both is offered only once.
            destroyCoroutine = GameController.ActivateDestroyCards(this, cards, DecisionMakers, null, true, true, 2);
            GameController.ExhaustCoroutine(destroyCoroutine);
            yield return GameController.StartCoroutine(destroyCoroutine);

            // "Draw 1 card."
            destroyCoroutine = GameController.DrawCards(this, OwnerMageController, 1);
            GameController.ExhaustCoroutine(destroyCoroutine);
            yield return GameController.StartCoroutine(destroyCoroutine);
        }
    }
}
