/*
 * Moves a set of cards into the game's reveal area. The cards are grouped by their current
 * location, and each group moves with one bulk move. Groups already in the reveal area are not
 * moved. ShouldAssessCardKnowledge is forwarded to each bulk move, while HasFollowUpAction is only
 * stored on the action.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class RevealCardsAction : GameAction
    {
        public IEnumerable<CardController> CardsBeingRevealed;

        public bool HasFollowUpAction;
        public bool ShouldAssessCardKnowledge;

        public override bool ShouldUseCoroutines => true;

        public RevealCardsAction(GameController gameController, BaseController source, IEnumerable<CardController> cardsToReveal, bool hasFollowUpAction = false, bool shouldAssessCardKnowledge = true) : base(gameController, source)
        {
            this.CardsBeingRevealed = cardsToReveal;
            this.HasFollowUpAction = hasFollowUpAction;
            this.ShouldAssessCardKnowledge = shouldAssessCardKnowledge;
        }

        public override IEnumerator DoActionUsingCoroutines()
        {
            // Grouping by OwnerLocationController gives one group per source location; two deck
            // cards and one hand card make two moves.
            var groups = CardsBeingRevealed.GroupBy((cc) => cc.OwnerLocationController).Distinct();
            foreach(var group in groups)
            {
                // All members of a group share a location, so checking the first card decides for
                // the whole group.
                if(group.First().OwnerLocationController != GameController.RevealArea)
                {
                    var action = GameController.BulkMoveCards(this, group, GameController.RevealArea, MoveCardReason.RevealCards, ShouldAssessCardKnowledge);
                    var coroutine = GameController.DoAction(action, true, true);
                    GameController.ExhaustCoroutine(coroutine);
                    yield return GameController.StartCoroutine(coroutine);
                }
            }
        }

        public override string ToFriendlyString(bool past)
        {
            string verbTense = past ? "revealed" : "reveals";
            // Titles are listed in the order CardsBeingRevealed yields them, joined with "and".
            return this.SourceString + " " + verbTense + " " + CardsBeingRevealed.Select((cc) => cc.Title).ToCommaList(includeAnd: true);
        }
    }
}
