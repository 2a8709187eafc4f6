/*
 * Destroys a card by moving it, in a coroutine, to a destination that defaults to the out-of-game
 * location. OverrideDestroyDestination can redirect the card and set an index, but it must be
 * called before the action runs. WasCardDestroyed turns true only after the move completes.
 */
using System.Collections;
using System.Collections.Generic;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class DestroyCardAction : GameAction
    {
        public CardController CardBeingDestroyed { get; protected set; }
        public bool WasCardDestroyed { get; protected set; }
        public LocationController DestroyDestination { get; protected set; }
        /// <summary>
        /// Null means no specific position; the value is passed straight to the move as its index.
        /// </summary>
        public int? DestroyDestinationIndex { get; protected set; }
        public override bool ShouldUseCoroutines { get { return true; } }
        /// <summary>
        /// Appears only in ToString; the move does not use it.
        /// </summary>
        public TurnTakerController ResponsibleTurnTaker { get; protected set; }

		public DestroyCardAction( GameController gameController, BaseController source, CardController cardController, TurnTakerController responsibleTurnTaker = null ) : base( gameController, source ) 
		{
            this.CardBeingDestroyed = cardController;
            this.WasCardDestroyed = false;
            this.DestroyDestination = OutOfGame;
            this.DestroyDestinationIndex = null;
            this.ResponsibleTurnTaker = responsibleTurnTaker;
        }

		public override IEnumerator DoActionUsingCoroutines()
        {
            // A controller with no card model skips the move, and WasCardDestroyed stays false.
            if (CardBeingDestroyed.Card != null)
            {
                GameAction ga = GameController.MoveCard(this, CardBeingDestroyed, DestroyDestination, reason: MoveCardReason.DestroyCard, index: DestroyDestinationIndex);
                IEnumerator doActionRoutine = GameController.DoAction(ga);
                GameController.ExhaustCoroutine(doActionRoutine);
                yield return GameController.StartCoroutine(doActionRoutine);
                // Set only after the move action has run to completion.
                WasCardDestroyed = true;
            }
        }

		public override string ToString()
        {
            return "[" + GetType().Name + ": CardBeingDestroyed=" + CardBeingDestroyed.Identifier + ", ResponsibleTurnTaker=" + ResponsibleTurnTaker?.Identifier + "]";
        }
        public override string ToFriendlyString(bool past)
        {
            string verb = past ? "was" : "is";
            return $"{CardBeingDestroyed.Title} {verb} destroyed.";
        }
        public void OverrideDestroyDestination(LocationController location, int? index = null)
        {
            this.DestroyDestination = location;
            this.DestroyDestinationIndex = index;
        }
    }
}
