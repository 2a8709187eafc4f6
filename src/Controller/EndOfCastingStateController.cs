/*
 * A pass-through state between casting and the owner's Main state; it overrides only the
 * next-state lookup and its description, so it issues no actions of its own.
 */
using Handelabra.AeonsEnd;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class EndOfCastingStateController : StateController
    {
        #region Constructors

        public EndOfCastingStateController(GameController gameController, State state)
            : base(gameController, state)
        {
        }

        #endregion

        #region Methods

        public override StateController GetNextStateController()
        {
            // After casting, go to Main
            return this.OwnerTurnTakerController.FindStateControllerForTurnTaker(StateType.Main);
        }

        public override string ToFriendlyString()
        {
            return this.OwnerTurnTakerController.Title + " resolves any end of casting effects...";
        }

        #endregion
    }
}
