/*
 * Discards a card by moving it, in a coroutine, to a location fixed at construction: the one
 * given, or the card's own DiscardDestination when none is given. WasCardDiscarded turns true
 * after the move finishes.
 */
using System.Collections;
using System.Collections.Generic;

namespace Handelabra.AeonsEnd.Engine.Controller
{
	public class DiscardCardAction : GameAction
	{
		public CardController CardBeingDiscarded { get; protected set; }
		public LocationController DiscardToLocation { get; protected set; }
		public bool WasCardDiscarded { get; protected set; }
		public override bool ShouldUseCoroutines { get { return true; } }

		public DiscardCardAction( GameController gameController, BaseController source, CardController cardController, LocationController discardDestination = null ) : base( gameController, source )
		{
			CardBeingDiscarded = cardController;

            if (discardDestination == null)
            {
                // Resolved once here, so later changes to the card's DiscardDestination do not
                // affect this action.
                discardDestination = CardBeingDiscarded.DiscardDestination;
            }
			DiscardToLocation = discardDestination;
			WasCardDiscarded = false;
		}

		public override IEnumerator DoActionUsingCoroutines()
		{
			// A controller with no card model does nothing and leaves WasCardDiscarded false.
			if ( CardBeingDiscarded.Card != null )
			{
                // The discard-player-card reason is used whatever kind of card is being discarded.
                GameAction ga = GameController.MoveCard( this, CardBeingDiscarded, DiscardToLocation, reason: MoveCardReason.DiscardPlayerCard );
				IEnumerator doActionRoutine = GameController.DoAction( ga );
				GameController.ExhaustCoroutine( doActionRoutine );
				yield return GameController.StartCoroutine( doActionRoutine );
				WasCardDiscarded = true;
			}
		}

		public override string ToString()
		{
			return "[" + GetType().Name + ": CardBeingDestroyed=" + CardBeingDiscarded.Identifier + "]";
		}
        public override string ToFriendlyString(bool past)
        {
            string verb = past ? "was" : "is";
            return $"{CardBeingDiscarded.Title} {verb} discarded.";
        }
    }
}
