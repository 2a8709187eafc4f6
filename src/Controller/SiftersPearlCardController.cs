/*
 * Reveals the top card of every mage's deck and lets each card's owner choose whether it returns
 * to its deck or is discarded. Play sets the RevealingCardsFlag property before revealing, and
 * HandleRevealedCards clears it once every choice has resolved. A cleared flag is what
 * HasContinuableCoroutineFinished reports as done. If the flag is still set when the game resumes,
 * ContinueMidCoroutine rebuilds the card list from the reveal area, reveals those cards again and
 * offers the same choices.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using Handelabra.AeonsEnd.Engine.Model;
using Handelabra.AeonsEnd.Engine.Controller;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class SiftersPearlCardController : GemPlayerCardController
    {
        /// <summary>
        /// Lives in card properties rather than a field, so an interrupted reveal can be detected
        /// when ContinueMidCoroutine runs.
        /// </summary>
        private bool? RevealingCardsFlag
        {
            get
            {
                return GetPropertyBool("RevealingCardsFlag");
            }
            set
            {
                SetPropertyBool("RevealingCardsFlag", value);
            }
        }

        public SiftersPearlCardController(GameController gameController, PlayerCard playerCard)
            : base(gameController, playerCard)
        {
            AddToAskList(AskType.CanContinueMidCoroutine);
        }

        public override IEnumerator Play()
        {
            List<LocationController> locations = MageControllers.Select(m => m.Deck).ToList();
            // Set before the reveal so an interruption at any later step can still be resumed.
            RevealingCardsFlag = true;

            List<RevealCardsAction> storedResults = new List<RevealCardsAction>();
            IEnumerator coroutine = GameController.RevealTopCardsOfEachLocation(this, locations, storedResults, 1, true);
            GameController.ExhaustCoroutine(coroutine);
            yield return GameController.StartCoroutine(coroutine);

            // Each reveal action may hold several cards, so they are flattened into one list.
            List<CardController> topCards = storedResults.SelectMany((RevealCardsAction rc) => rc.CardsBeingRevealed).ToList();
            coroutine = HandleRevealedCards(topCards, false);
            GameController.ExhaustCoroutine(coroutine);
            yield return GameController.StartCoroutine(coroutine);
        }

        private IEnumerator HandleRevealedCards(List<CardController> topCards, bool revealAgain)
        {
            // Used only when resuming, to show again the cards left in the reveal area.
            if(revealAgain)
            {
                IEnumerator coroutine2 = GameController.DoAction(GameController.RevealCards(this, topCards, true, true), true);
                GameController.ExhaustCoroutine(coroutine2);
                yield return GameController.StartCoroutine(coroutine2);
            }

            var activations = new List<SelectEffectActivation>();
            foreach (CardController topCard in topCards)
            {
                // Each effect closes over its own topCard from the foreach loop, so each choice
                // acts only on that card.
                var returnEffect = new Effect(GameController, "Return to Deck", () => GameController.DoAction(GameController.MoveCard(this, topCard, GetDeck(topCard), MoveCardReason.ReturnOrReplaceCard)));
                var discardEffect = new Effect(GameController, "Discard", () => GameController.DiscardCard(this, topCard, null, false, topCard.OwnerDeck.OwnerTurnTakerController.Discard));
                var effects = new List<Effect>() { returnEffect, discardEffect };
                var cardsToSelect = new List<CardController>() { topCard };
                IEnumerable<MageController> aboutTheseMages = null;
                var topCardTurnTakerController = topCard.OwnerDeck.OwnerTurnTakerController;
                // A mage is attached to the choice only when the deck belongs to a mage.
                if (topCardTurnTakerController.IsMage)
                    aboutTheseMages = topCardTurnTakerController.ToMage().ToEnumerable();
                activations.Add(new SelectEffectActivation(GameController, this, aboutTheseMages, effects, cardsToSelect));
            }
            // All per-card choices are put together into one exclusive activation.
            IEnumerator coroutine = GameController.ActivateExclusive(this, activations);
            GameController.ExhaustCoroutine(coroutine);
            yield return GameController.StartCoroutine(coroutine);

            ClearProperty("RevealingCardsFlag");
        }

        private LocationController GetDeck(CardController topCard)
        {
            LocationController deck;
            // A corruption card goes back to its owner mage's deck; any other card goes back to
            // its own deck.
            var corruptionCard = topCard as CorruptionCardController;
            if (corruptionCard != null)
            {
                deck = corruptionCard.OwnerMage.Deck;
            }
            else
            {
                deck = topCard.OwnerDeck;
            }
            return deck;
        }

        public override bool? HasContinuableCoroutineFinished()
        {
            return RevealingCardsFlag == null;
        }
        public override IEnumerator ContinueMidCoroutine(BaseController subControllerToContinue = null)
        {
            if (RevealingCardsFlag != null)
            {
                List<CardController> topCards = GameController.RevealArea.CardControllers.ToList();
                // Called with revealAgain set to true, so the cards are revealed again before the
                // choices are offered.
                return HandleRevealedCards(topCards, true);
            }

            return base.ContinueMidCoroutine();
        }
    }
}
