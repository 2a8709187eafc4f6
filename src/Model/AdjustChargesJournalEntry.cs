using System;

namespace Handelabra.AeonsEnd.Engine.Model
{
    /// <summary>
    /// Records a change to a mage's charges, with the values after and before it.
    /// </summary>
    [Serializable]
    public class AdjustChargesJournalEntry : JournalEntry
    {
        public Mage MageToAdjust { get; }
        public int NewChargeValue { get; }
        public int OldChargeValue { get; }
        public bool WereLost { get; }

        public AdjustChargesJournalEntry(Game game, Mage mageToAdjust, int newChargeValue, int oldChargeValue, bool wereLost)
            : base(game)
        {
            MageToAdjust = mageToAdjust;
            NewChargeValue = newChargeValue;
            OldChargeValue = oldChargeValue;
            WereLost = wereLost;
        }
    }
}
