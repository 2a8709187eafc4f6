/*
 * Decides who acts next by flipping the top turn order card from the turn order deck onto its
 * discard, first refilling and shuffling the deck from the discard when it is empty. A wild card
 * lets one of the mage controllers be chosen and bound to that card. GetNextStateController then
 * reads the card left on top of the discard, so RunState must finish before it is called; the
 * discard pile carries the result between the two calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Handelabra.AeonsEnd;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class DetermineNextTurnStateController : StateController
    {
        #region Fields

        /// <summary>
        /// Backed by the state's property helpers under the key NextTurnTakerController rather than
        /// by a field.
        /// </summary>
        private TurnTakerController NextTurnTakerController
        {
            get { return this.GetPropertyTurnTakerController("NextTurnTakerController"); }
            set { this.SetPropertyTurnTaker("NextTurnTakerController", value); }
        }

        #endregion

        public DetermineNextTurnStateController(GameController gameController, State state)
            : base(gameController, state)
        {
        }

        public override bool UsesRunState
        {
            get { return true; }
        }

        public override IEnumerator RunState(bool fromSavedGame)
        {
            IEnumerator coroutine = null;

            // If the TurnOrderDeck is empty, reshuffle TurnOrderDiscard into it
            if (this.TurnOrderDeck.NumberOfCards == 0)
            {
                // Refill happens only when the deck has zero cards, since otherwise there would be
                // no top card to flip; for example, with 0 in the deck and 4 in the discard, all 4
                // come back, are shuffled, and one is flipped, leaving 3 in the deck.
                GameAction action = this.GameController.BulkMoveCards(this, this.TurnOrderDiscard.CardControllers, this.TurnOrderDeck, MoveCardReason.ReplenishDeckWithDiscard);
                coroutine = this.GameController.DoAction(action);
                this.GameController.ExhaustCoroutine(coroutine);
                yield return this.GameController.StartCoroutine(coroutine);


                action = this.GameController.ShuffleCards(this, this.TurnOrderDeck);
                coroutine = this.GameController.DoAction(action);
                this.GameController.ExhaustCoroutine(coroutine);
                yield return this.GameController.StartCoroutine(coroutine);
            }

            // Flipping moves the deck's top card into the discard, where it becomes the discard's
            // top card that GetNextStateController reads.
            GameAction flipAction = this.GameController.MoveCard(this, this.TurnOrderDeck.TopCard, this.TurnOrderDiscard, MoveCardReason.DetermineNextTurnTaker);
            coroutine = this.GameController.DoAction(flipAction);
            this.GameController.ExhaustCoroutine(coroutine);
            yield return this.GameController.StartCoroutine(coroutine);


            // The returned move action is inspected rather than the deck, because after the move
            // the deck's top card is a different card.
            if (flipAction != null && flipAction is MoveCardAction && (flipAction as MoveCardAction).CardBeingMoved is TurnOrderCardController)
            {
                MoveCardAction mca = flipAction as MoveCardAction;
                TurnOrderCardController topCard = mca.CardBeingMoved as TurnOrderCardController;
                if (topCard.TurnOrder == TurnOrder.Wild)
                {
                    // The selection coroutine fills this list, so it is read only after that
                    // coroutine has been run.
                    var storedTurnOrder = new List<SelectTurnTakerActivation>();
                    coroutine = GameController.ActivateSelectTurnTaker(this, storedTurnOrder, this.MageControllers, SelectTurnTakerReason.WildTurnOrderCard, this.MageControllers);
                    this.GameController.ExhaustCoroutine(coroutine);
                    yield return this.GameController.StartCoroutine(coroutine);

                    // When no mage was selected, the wild card's associated turn taker is left
                    // unchanged.
                    if (DidSelectTurnTaker(storedTurnOrder))
                    {
                        topCard.SetAssociatedTurnTakerController(GetSelectedTurnTaker(storedTurnOrder));
                    }
                }
            }
            else
            {
                // An unexpected action is logged and the step ends without binding any card.
                Log.Error(String.Format("DetermineNextTurnStateController: either MoveCardAction was null or its CardBeingMoved wasn't a TurnOrderCardController: {0}", flipAction));
            }
        }

        public override StateController GetNextStateController()
        {
            CardController topDiscard = this.TurnOrderDiscard.TopCard;

            // The next state is the StartOfTurn state whose owner matches the turn taker
            // associated with the flipped card.
            return this.FindStateController(sc => sc.OwnerTurnTakerController == (topDiscard as TurnOrderCardController).AssociatedTurnTakerController && sc.StateType == StateType.StartOfTurn);
        }

        public override string ToFriendlyString()
        {
            return "Turn Order Deck flips over a card to determine who will take the next turn...";
        }
    }
}
