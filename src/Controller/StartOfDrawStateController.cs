/*
 * Prepares the owning mage for drawing: every controller the game controller lists for
 * start-of-draw effects runs its hook, then the cards in the mage's play area go through a discard
 * activation. It then passes to the owner's Draw state, which refills the hand.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.AeonsEnd;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class StartOfDrawStateController : StateController
    {
        #region Constructors

        public StartOfDrawStateController(GameController gameController, State state)
            : base(gameController, state)
        {
        }

        #endregion

        #region Methods

        public override bool UsesRunState
        {
            get { return true; }
        }

        public override IEnumerator RunState(bool fromSavedGame)
        {
            // Run Trappings
            IEnumerable<BaseController> askedControllers = this.GameController.FindControllersToAsk(AskType.ActAtStartOfDraw);
            // Start-of-draw hooks run one at a time in the order returned, and all of them run
            // before any card is discarded.
            foreach (BaseController bc in askedControllers)
            {
                IEnumerator coroutine = bc.RunAtStartOfDraw();
                this.GameController.ExhaustCoroutine(coroutine);
                yield return this.GameController.StartCoroutine(coroutine);
            }

            // Discard played gems/relics
            if (this.OwnerMageController.PlayArea.NumberOfCards > 0)
            {
                IEnumerator coroutine = this.GameController.ActivateDiscardCards(this, this.OwnerMageController.PlayArea.PlayerCardControllers, null, true);
                this.GameController.ExhaustCoroutine(coroutine);
                yield return this.GameController.StartCoroutine(coroutine);
            }
        }

        public override StateController GetNextStateController()
        {
            // After the start of draw, go to Draw
            return this.OwnerTurnTakerController.FindStateControllerForTurnTaker(StateType.Draw);
        }

        public override string ToFriendlyString()
        {
            // The text describes the discard half of RunState only and does not change when the
            // play area is empty.
            return this.OwnerMageController.Title + " discards all gems and relics played this turn into their discard in any order.";
        }

        #endregion
    }
}
