/*
 * Opens a turn. It asks the game controller for the controllers that can act at start of turn and
 * runs each one's RunAtStartOfTurn in the order returned, waiting for each to finish before
 * starting the next. A mage's turn then moves to start of casting, and a nemesis turn goes
 * straight to its main state.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class StartOfTurnStateController : StateController
    {
        public StartOfTurnStateController(GameController gameController, State state) : base(gameController, state)
        {
        }

        public override bool UsesRunState
        {
            get
            {
                return true;
            }
        }

        public override IEnumerator RunState(bool fromSavedGame)
        {
            // If no controller answers ActAtStartOfTurn, the loop does nothing and the state ends
            // at once.
            var controllersCanAct = this.GameController.FindControllersToAsk(AskType.ActAtStartOfTurn);

            foreach(var controller in controllersCanAct)
            {
                IEnumerator c = controller.RunAtStartOfTurn();
                this.GameController.ExhaustCoroutine(c);
                yield return this.GameController.StartCoroutine(c);
            }
        }

        public override StateController GetNextStateController()
        {
            if (OwnerTurnTakerController.IsMage)
            {
                return OwnerTurnTakerController.FindStateControllerForTurnTaker(StateType.StartOfCasting);
            }
            else if(OwnerTurnTakerController.IsNemesis)
            {
                return OwnerTurnTakerController.FindStateControllerForTurnTaker(StateType.Main);
            }

            // An owner that is neither a mage nor the nemesis has no next state.
            return null;
        }

        public override string ToFriendlyString()
        {
            return OwnerTurnTakerController.Title + " begins their turn. Any start of turn effects go now...";
        }
    }
}
