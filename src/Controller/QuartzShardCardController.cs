/*
 * Plays a gem that reveals the top turn order card and lets the player put it back on top of the
 * turn order deck or on the bottom. The owning mage then gains 1 aether unless the card was a
 * nemesis card. RevealingCardsFlag is set for the whole play. If the play is interrupted,
 * ContinueMidCoroutine finds the turn order card still in the reveal area, reveals it again and
 * offers the same choice, so the outcome does not depend on where the interruption fell.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.AeonsEnd.Engine.Model;
using System.Linq;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class QuartzShardCardController : GemPlayerCardController
    {
        /// <summary>
        /// Null means no reveal is in progress, which is what HasContinuableCoroutineFinished
        /// checks.
        /// </summary>
        private bool? RevealingCardsFlag
        {
            get => GetPropertyBool("RevealingCardsFlag");
            set => SetPropertyBool("RevealingCardsFlag", value);
        }

        public QuartzShardCardController(GameController gameController, PlayerCard playerCard) : base(gameController, playerCard)
        {
            AddToAskList(AskType.CanContinueMidCoroutine);
        }

        public override IEnumerator Play()
        {
            // Set before the reveal so that an interruption at any later point is seen as
            // resumable.
            RevealingCardsFlag = true;

            var storedResults = new List<RevealCardsAction>();
            var revealCoroutine = this.GameController.RevealTopCardsOfLocation(this, this.TurnOrderDeck, 1, storedResults, true, true);
            this.GameController.ExhaustCoroutine(revealCoroutine);
            yield return this.GameController.StartCoroutine(revealCoroutine);

            RevealCardsAction revealResult = storedResults.FirstOrDefault();
            // If nothing was revealed, there is no choice and no aether, and the flag is simply
            // cleared.
            if(revealResult != null)
            {
                var turnOrderCard = revealResult.CardsBeingRevealed.First() as TurnOrderCardController;

                // ask what to do with card revealed
                revealCoroutine = HandleRevealedCard(turnOrderCard);
                this.GameController.ExhaustCoroutine(revealCoroutine);
                yield return this.GameController.StartCoroutine(revealCoroutine);
            }

            ClearProperty("RevealingCardsFlag");
        }

        private IEnumerator HandleRevealedCard(TurnOrderCardController cardToReveal, bool revealAgain = false)
        {
            // Only the resume path passes true, to show the card again after it was interrupted.
            if(revealAgain)
            {
                var revealAction = GameController.RevealCards(this, cardToReveal.ToEnumerable(), true, true);
                var revealCoroutine = GameController.DoAction(revealAction);
                GameController.ExhaustCoroutine(revealCoroutine);
                yield return GameController.StartCoroutine(revealCoroutine);
            }

            Effect placeTop = new Effect(GameController, "Place on top", () =>
            {
                GameAction moveCardOnTop = GameController.MoveCard(this, cardToReveal, TurnOrderDeck, MoveCardReason.MoveCardToTopOfDeck);
                return GameController.DoAction(moveCardOnTop);
            });

            Effect placeBottom = new Effect(GameController, "Place on bottom", () =>
            {
                GameAction moveCardOnBottom =GameController.MoveCard(this, cardToReveal, TurnOrderDeck, MoveCardReason.MoveCardToBottomOfDeck, 0);
                return GameController.DoAction(moveCardOnBottom);
            }, () => TurnOrderDeck.NumberOfCards > 0);
            IEnumerable<Effect> effects = new List<Effect>
            {
                placeTop,
                placeBottom,
            };
            // The revealed card is handed to the selection so it can be shown alongside the two
            // options.
            var listCards = new List<CardController>
            {
                cardToReveal,
            };
            var selectCoroutine = GameController.ActivateSelectEffect(this, effects, null, null, listCards);
            GameController.ExhaustCoroutine(selectCoroutine);
            yield return GameController.StartCoroutine(selectCoroutine);

            // Aether is gained after the card has been placed, and only for a non-nemesis card.
            if(cardToReveal.TurnOrder != TurnOrder.Nemesis)
            {
                var gainAetherAction = GameController.GainAether(this, this.MageController, 1, null);
                selectCoroutine = GameController.DoAction(gainAetherAction);
                GameController.ExhaustCoroutine(selectCoroutine);
                yield return GameController.StartCoroutine(selectCoroutine);
            }

            // On the resume path Play is not running, so this clear is the only one. On the normal
            // path Play clears the flag again afterwards.
            ClearProperty("RevealingCardsFlag");
        }

        public override bool? HasContinuableCoroutineFinished()
        {
            return RevealingCardsFlag == null;
        }

        public override IEnumerator ContinueMidCoroutine(BaseController subControllerToContinue = null)
        {
            if (RevealingCardsFlag != null)
            {
                // Resuming uses the first turn order card in the reveal area. If there is none,
                // the flag is cleared and the base continuation runs instead.
                var cardToReveal = this.GameController.RevealArea.TurnOrderCardControllers.FirstOrDefault();
                if (cardToReveal != null)
                {
                    return HandleRevealedCard(cardToReveal, true);
                }
                else
                {
                    ClearProperty("RevealingCardsFlag");
                }
            }

            return base.ContinueMidCoroutine();
        }
    }
}
