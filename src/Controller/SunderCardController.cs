/*
 * Resolves a nemesis card whose effect the players choose from two options. DamageResponse deals 4
 * damage to Gravehold and then 4 damage to one of the mages with the lowest current life.
 * ShuffleResponse gathers every nemesis turn order card that is not in a deck, puts it back in the
 * turn order deck, and shuffles that deck.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class SunderCardController : NemesisCardController
    {
        public SunderCardController(GameController gameController, NemesisCard nemesisCard)
            : base(gameController, nemesisCard)
        {
            
        }

        public override IEnumerator Play()
        {
            List<Effect> effects = new List<Effect>();
            // Neither option has an availability condition, so both can always be chosen.
            effects.Add(new Effect(GameController, "Suffer damages",
                () => DamageResponse()));
            effects.Add(new Effect(GameController, "Shuffle turn order cards",
                () => ShuffleResponse()));
            IEnumerator coroutine = GameController.ActivateSelectEffect(this, effects);
            GameController.ExhaustCoroutine(coroutine);
            yield return GameController.StartCoroutine(coroutine);
        }

        private IEnumerator DamageResponse()
        {
            IEnumerator coroutine = GameController.DealDamage(this, this, 4, GraveholdController);
            GameController.ExhaustCoroutine(coroutine);
            yield return GameController.StartCoroutine(coroutine);
            // The lowest-life mages are found after the Gravehold damage has resolved, so the set
            // reflects life at that moment. False asks for the least rather than the most.
            var lowestMages = GameController.GetMageWithMostOrLeast(TurnTakerWithMostReason.CurrentLife, false);
            // Only mages tied for the lowest current life can be picked as targets for the 4
            // damage.
            coroutine = GameController.SelectTargetAndDealDamage(this, this, 4, dt=> lowestMages.Contains(dt), SelectTargetReason.PlayerToSufferDamage);
            GameController.ExhaustCoroutine(coroutine);
            yield return GameController.StartCoroutine(coroutine);

        }

        private IEnumerator ShuffleResponse()
        {
            // Only nemesis turn order cards whose owning location is not a deck are gathered.
            // Cards already in a deck are left where they are.
            IEnumerable<CardController> cards = FindCardControllers(cc => cc is TurnOrderCardController
                    && (cc as TurnOrderCardController).TurnOrder == TurnOrder.Nemesis && !cc.OwnerLocationController.IsDeck);
            GameAction action = GameController.BulkMoveCards(this, cards, TurnOrderDeck, MoveCardReason.ShuffleCardsIntoLocation);
            IEnumerator coroutine = GameController.DoAction(action);
            GameController.ExhaustCoroutine(coroutine);
            yield return GameController.StartCoroutine(coroutine);
            // The shuffle runs after the move, so the returned cards are mixed into the turn order
            // deck.
            action = GameController.ShuffleCards(this, TurnOrderDeck);
            coroutine = GameController.DoAction(action);
            GameController.ExhaustCoroutine(coroutine);
            yield return GameController.StartCoroutine(coroutine);
        }
    }
}
