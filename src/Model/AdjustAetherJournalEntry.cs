using System;

namespace Handelabra.AeonsEnd.Engine.Model
{
    /// <summary>
    /// Records a change to a mage's aether, with the values after and before it.
    /// </summary>
    [Serializable]
    public class AdjustAetherJournalEntry : JournalEntry
    {
        public Mage MageToAdjust { get; }
        public int NewAetherValue { get; }
        public int OldAetherValue { get; }
        public bool WasReset { get; }

        public AdjustAetherJournalEntry(Game game, Mage mageToAdjust, int newAetherValue, int oldAetherValue, bool wasReset)
            : base(game)
        {
            MageToAdjust = mageToAdjust;
            NewAetherValue = newAetherValue;
            OldAetherValue = oldAetherValue;
            WasReset = wasReset;
        }
    }
}
