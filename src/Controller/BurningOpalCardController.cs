/*
 * Implements a gem card whose play asks its mage to discard one card from hand. Only when a
 * discard is recorded can a mage be selected to draw one card. The discard and the selection each
 * report their outcome through a list that the following step inspects before acting.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.AeonsEnd.Engine.Model;
using Handelabra.AeonsEnd.Engine.Controller;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class BurningOpalCardController : GemPlayerCardController
    {
        public BurningOpalCardController(GameController gameController, PlayerCard playerCard)
            : base(gameController, playerCard)
        {
        }

        public override IEnumerator Play()
        {
            // "Discard a card."
            var discardResults = new List<DiscardPlayerCardActivation>();
            IEnumerator coroutine = GameController.ActivateDiscardCardsFromHand(this, MageController, 1, discardResults, true);
            GameController.ExhaustCoroutine(coroutine);
            yield return GameController.StartCoroutine(coroutine);

            // With no discard recorded in discardResults, the selection and the draw are both
            // skipped.
            if(DidDiscardPlayerCards(discardResults))
            {
                // "Select a player to draw a card."
                var selected = new List<SelectTurnTakerActivation>();
                // Every mage is offered, the owner included.
                coroutine = GameController.ActivateSelectTurnTaker(this, selected, GameController.MageControllers, SelectTurnTakerReason.DrawCards);
                GameController.ExhaustCoroutine(coroutine);
                yield return GameController.StartCoroutine(coroutine);

                TurnTakerController selectedPlayer = GetSelectedTurnTaker(selected);
                // The selection can come back empty, so the draw runs only when a player was
                // actually chosen.
                if(selectedPlayer != null)
                {
                    coroutine = GameController.DrawCards(this, selectedPlayer.ToMage(), 1);
                    GameController.ExhaustCoroutine(coroutine);
                    yield return GameController.StartCoroutine(coroutine);
                }
            }
        }
    }
}
