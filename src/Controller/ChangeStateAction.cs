/*
 * Moves the game from its current state to a target state as a coroutine action. The source state
 * is read from GameController.StateController when the action is constructed, not when it runs.
 * The target can be replaced with SetToStateController before the action runs. Running the action
 * does these steps in order: it clears non-persistent activations, runs the old state's leave
 * coroutine, updates the game model (state, turn index, turn taker, override next state), runs the
 * new state's enter coroutine, and records a journal entry.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Handelabra.AeonsEnd.Engine.Model;
namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class ChangeStateAction:GameAction
    {
        public StateController FromStateController { get; private set; }

        public StateController ToStateController { get; private set; }

        public override bool ShouldUseCoroutines { get { return true; } }

        public ChangeStateAction(GameController gameController, BaseController source, StateController toStateController) : base (gameController, source)
        {
            // This captures whichever state is current at construction, so it is the state the
            // action leaves even if the action runs later.
            FromStateController = GameController.StateController;

            ToStateController = toStateController;
        }

        public override IEnumerator DoActionUsingCoroutines()
        {
            // Both state models are read before Game.SetState so the journal entry at the end can
            // record the old and new states.
            State fromState = (FromStateController != null) ? FromStateController.State : null;
            State toState = (ToStateController != null) ? ToStateController.State : null;
            // Non-persistent activations are cleared before the change so that no choice from the
            // old state stays offered in the new one.
            if (GameController.Activations.Any(a => !a.IsPersistent))
            {
                GameController.Deactivate(this, a => !a.IsPersistent);
            }

            if (ToStateController != null)
            {
                IEnumerator coroutine = null;
                if (FromStateController != null && FromStateController.UsesLeaveState)
                {
                    // The leave coroutine runs to completion before Game.SetState, so while it
                    // runs the game model still holds the old state.
                    coroutine = FromStateController.LeaveState();
                    GameController.ExhaustCoroutine(coroutine);
                    yield return GameController.StartCoroutine(coroutine);
                }

                Game.SetState(ToStateController.State);
                // The turn index advances only when the target state is flagged
                // IsDetermineNextTurn, and at most once per change.
                if (ToStateController.IsDetermineNextTurn)
                {
                    Game.IncreaseTurnIndex();
                }
                if (ToStateController.OwnerTurnTakerController != null)
                {
                    Game.SetTurnTaker(ToStateController.OwnerTurnTakerController.TurnTaker);
                }
                else
                {
                    // A target state with no owner clears the current turn taker instead of
                    // leaving the previous one in place.
                    Game.SetTurnTaker(null);
                }
                // Any pending override of the next state is cleared on every successful change.
                Game.SetOverrideNextState(null);

                if (ToStateController.UsesEnterState)
                {
                    // The enter coroutine runs after the model already reports the new state and
                    // turn taker.
                    coroutine = ToStateController.EnterState();
                    GameController.ExhaustCoroutine(coroutine);
                    yield return GameController.StartCoroutine(coroutine);
                }

                GameController.Journal.RecordChangeStateJournalEntry(Game, toState, fromState);
            }
            else
            {
                // With a null target, nothing in the game model changes. Activations may still
                // have been cleared above.
                Log.Error("SetCurrentState called with a null state!");
            }
            yield break;
        }

        public override string ToString()
        {
            string fromStateName = FromStateController?.ToShortString() ?? "null";
            string toStateName = ToStateController?.ToShortString() ?? "null";
            // The "Enter" field prints the base action's IsContinuingGame value.
            return string.Format("[{0}: From={1}, To={2}, Enter={3}]", GetType().Name, fromStateName, toStateName, IsContinuingGame);
        }

        public override string ToFriendlyString(bool past)
        {
            string fromDialog = (FromStateController != null) ? string.Format("from the {0} state ", FromStateController.StateType) : "";
            string transltionWord = past ? "Went" : "Going";
            // For example, with past true this reads "Went from the X state to the Y state.", then
            // a newline, then the target's friendly text.
            return string.Format("{0} {1}to the {2} state.{3}{4}", transltionWord, fromDialog, ToStateController.StateType, System.Environment.NewLine, ToStateController.ToFriendlyString());
        }

        public override bool ShouldSaveAfterAction()
        {
            return true;
        }

        /// <summary>
        /// This only affects the outcome if it is called before DoActionUsingCoroutines reads
        /// ToStateController.
        /// </summary>
        public void SetToStateController(StateController stateController)
        {
            ToStateController = stateController;
        }
    }
}
