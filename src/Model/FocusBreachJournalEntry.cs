using System;

namespace Handelabra.AeonsEnd.Engine.Model
{
    /// <summary>
    /// Records a breach being focused, with its rotation before and after.
    /// </summary>
    [Serializable]
    public class FocusBreachJournalEntry : JournalEntry
    {
        public Breach FocusedBreach { get; }
        public int InitialRotation { get; }
        public int NewRotation { get; }

        public FocusBreachJournalEntry(Game game, Breach breach, int initialRotation, int newRotation)
            : base(game)
        {
            FocusedBreach = breach;
            InitialRotation = initialRotation;
            NewRotation = newRotation;
        }
    }
}
