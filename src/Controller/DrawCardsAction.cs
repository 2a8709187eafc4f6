/*
 * Draws cards for a mage. The top cards of the mage's deck are chosen at construction, then moved
 * to the hand in one bulk move and journaled once the move completes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class DrawCardsAction : GameAction
    {
        public MageController MageDrawingCards { get; private set; }
        public IEnumerable<CardController> CardsBeingDrawn { get; protected set; }

		public override bool ShouldUseCoroutines { get { return true; } }

        public DrawCardsAction(GameController gameController, BaseController source, MageController mage, int numberOfCardsToDraw) : base(gameController, source)
        {
            this.MageDrawingCards = mage;

            // Asking for more cards than the deck holds only logs a warning; the actual cards are
            // whatever GetTopCards returns for the requested count.
            if (numberOfCardsToDraw > mage.Deck.NumberOfCards)
            {
                Log.Warning($"DrawCardsAction requested to draw too many cards! Only drawing {mage.Deck.NumberOfCards}.");
            }

            // ToList fixes the chosen cards now. Example: if the deck's top cards are A, B, C and
            // 2 are requested, A and B are drawn even if the deck changes before the action runs.
            this.CardsBeingDrawn = mage.Deck.GetTopCards(numberOfCardsToDraw).ToList();
        }

        public override IEnumerator DoActionUsingCoroutines()
        {
            // Because this goes through BulkMoveCardsAction, that action's after-action play and
            // prep handling also covers the drawn cards.
            GameAction ga = GameController.BulkMoveCards(this, this.CardsBeingDrawn, this.MageDrawingCards.Hand, reason: MoveCardReason.DrawCard);
            IEnumerator doActionRoutine = GameController.DoAction(ga);
            GameController.ExhaustCoroutine(doActionRoutine);
            yield return GameController.StartCoroutine(doActionRoutine);

            // Journaled only after the bulk move has finished, using the same fixed list of cards.
            GameController.Journal.RecordDrawCardsJournalEntry(GameController.Game, this.MageDrawingCards.Mage, this.CardsBeingDrawn.Select(cc => cc.Card));
        }
        public override string ToFriendlyString(bool past)
        {
            string drawString = past ? "drew" : "draws";
            return $"{this.MageDrawingCards.Title} {drawString} {CardsBeingDrawn.Select(c => c.Title).ToCommaList(true)}.";
        }

        public override string ToString()
        {
            return $"[{this.GetType().Name}: MageDrawingCards={this.MageDrawingCards}, CardsBeingDrawn={this.CardsBeingDrawn.ToCommaList(false)}]";
        }
    }
}
