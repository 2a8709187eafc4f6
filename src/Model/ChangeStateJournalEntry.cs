using System;

namespace Handelabra.AeonsEnd.Engine.Model
{
    /// <summary>
    /// Records the game moving from one state to the next.
    /// </summary>
    [Serializable]
    public class ChangeStateJournalEntry : JournalEntry
    {
        public State ToState { get; }
        public State FromState { get; }

        public ChangeStateJournalEntry(Game game, State toState, State fromState)
            : base(game)
        {
            ToState = toState;
            FromState = fromState;
        }
    }
}
