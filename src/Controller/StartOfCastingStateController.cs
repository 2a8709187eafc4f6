/*
 * A bridge state before casting. It overrides no RunState, moves on to the Casting state for the
 * same turn taker, and describes itself as the point where start-of-casting effects resolve.
 */
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class StartOfCastingStateController : StateController
    {
        public StartOfCastingStateController(GameController gameController, State state) : base(gameController, state)
        {
        }

        public override StateController GetNextStateController()
        {
            return OwnerTurnTakerController.FindStateControllerForTurnTaker(StateType.Casting);
        }

        public override string ToFriendlyString()
        {
            return string.Format("{0} resolves any start of casting effects...", OwnerTurnTakerController.Title);
        }

    }
}
