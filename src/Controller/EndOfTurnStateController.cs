/*
 * Closes a turn: the run step does no work, and on leaving the state a mage owner's aether is
 * reset when any remains. Control then goes to the game's shared DetermineNextTurnStateController,
 * which picks who acts next.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.AeonsEnd;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class EndOfTurnStateController : StateController
    {
        #region Constructors

        public EndOfTurnStateController(GameController gameController, State state)
            : base(gameController, state)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Yields once with no work; the turn's closing work is done in LeaveState instead.
        /// </summary>
        public override IEnumerator RunState(bool fromSavedGame)
        {
            yield return null;
        }

        public override bool UsesLeaveState
        {
            get { return true; }
        }

        public override IEnumerator LeaveState()
        {
            if (this.OwnerTurnTakerController.IsMage)
            {
                MageController oMc = this.OwnerTurnTakerController.ToMage();

                // Reset aether
                if (oMc.AetherTotal > 0)
                {
                    GameAction action = this.GameController.ResetAether(this, oMc);
                    IEnumerator coroutine = this.GameController.DoAction(action);
                    this.GameController.ExhaustCoroutine(coroutine);
                    yield return this.GameController.StartCoroutine(coroutine);
                }
            }
        }

        public override StateController GetNextStateController()
        {
            // Every turn, mage or nemesis, routes back through the single shared turn order state.
            return this.GameController.DetermineNextTurnStateController;
        }

        public override string ToFriendlyString()
        {
            return this.OwnerTurnTakerController.Title + " resolves any end of turn effects...";
        }

        #endregion
    }
}
