using System;

namespace Handelabra.AeonsEnd.Engine.Model
{
    /// <summary>
    /// One step of a turn (Start of Turn, Casting, Main, ...) or of the game (Game Setup, Determine
    /// Next Turn). The controller that runs it is chosen by StateType.
    /// </summary>
    [Serializable]
    public class State : BaseModel
    {
        private string _title;

        /// <summary>
        /// The turn taker whose turn this state belongs to; null for the game-wide states.
        /// </summary>
        public TurnTaker OwnerTurnTaker { get; private set; }

        public PhaseType PhaseType { get; private set; }

        public StateType StateType { get; private set; }

        /// <summary>
        /// The owner's identifier and the state type, e.g. "Kadir/Main", or just the state type for
        /// the game-wide states. Read on demand, because states are created in the TurnTaker
        /// constructor before the owner's Identifier is set.
        /// </summary>
        public override string Identifier
        {
            get
            {
                if (OwnerTurnTaker == null)
                {
                    return StateType.ToString();
                }
                return OwnerTurnTaker.Identifier + "/" + StateType;
            }
        }

        public override string Title
        {
            get { return _title; }
        }

        public State(TurnTaker ownerTurnTaker, PhaseType phaseType, StateType stateType, string title)
        {
            OwnerTurnTaker = ownerTurnTaker;
            PhaseType = phaseType;
            StateType = stateType;
            _title = title;
        }

        public override string ToString()
        {
            return string.Format("[{0}: {1}={2}, {3}={4}]", GetType().Name, "Identifier", Identifier, "PhaseType", PhaseType);
        }
    }
}
