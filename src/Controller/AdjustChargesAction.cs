/*
 * Changes a mage's charge count by a signed amount, clamps the result between zero and the mage's
 * ability charge requirement, and journals the old and new counts. The IsLosing flag is not used
 * to decide anything here; it is passed on to the journal entry unchanged.
 */
using System;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class AdjustChargesAction : GameAction
    {
        public MageController MageToAdjust { get; protected set; }
        public int AdjustmentValue { get; protected set; }
        public bool IsLosing { get; private set; }

		public AdjustChargesAction( GameController gameController, BaseController source, MageController mage, int adjustmentValue, bool isLosing ) : base( gameController, source )
		{
            this.MageToAdjust = mage;
            this.AdjustmentValue = adjustmentValue;
            this.IsLosing = isLosing;
		}

		public override void DoAction()
		{
            // If the mage model is null, nothing changes and nothing is journaled.
            Model.Mage mage = this.MageToAdjust.Mage;
            if (mage != null)
            {
                int prevCharges = mage.Charges;
                // Clamp examples: with 3 charges, a requirement of 5 and an adjustment of +4, the
                // sum 7 is capped to 5. With an adjustment of -6, the sum -3 is raised to 0.
                int newCharges = Math.Min(mage.AbilityRequiredCharges, Math.Max(0, prevCharges + AdjustmentValue));
                mage.SetCharges(newCharges);
                // The journal gets the clamped value and the previous value, so an entry can show
                // a smaller change than AdjustmentValue.
                this.Journal.RecordAdjustChargesJournalEntry(this.Game, this.MageToAdjust.Mage, newCharges, prevCharges, this.IsLosing);
            }
        }

		public override string ToString()
		{
			return string.Format( "[{0}: Mage={1}, AdjustmentValue={2}]", GetType().Name, MageToAdjust.Identifier, AdjustmentValue );
		}
        public override string ToFriendlyString(bool past)
        {
            string verb = "";
            // Only strictly positive adjustments use the gain verbs, so an adjustment of zero
            // reads as "removed" or "removes".
            if(past)
            {
                verb = (this.AdjustmentValue > 0) ? "gained" : "removed";
            }
            else
            {
                verb = (this.AdjustmentValue > 0) ? "gains" : "removes";
            }
            string adjustmentString = Math.Abs(this.AdjustmentValue).ToString();
            string chargeString = (Math.Abs(this.AdjustmentValue) != 1) ? "charges" : "charge";
            // The total is read from the controller when the text is built, not worked out from
            // the adjustment.
            return $"{this.MageToAdjust.Title} {verb} {adjustmentString} {chargeString}. They now have {this.MageToAdjust.Charges} total.";
        }
    }
}
