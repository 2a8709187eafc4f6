/*
 * Changes the amount of a pending DealDamageAction by adding a signed delta or by replacing the
 * amount outright. A replacement locks the damage action so that later adjustments are refused,
 * while a relative change leaves it open to further changes. If the target action is already
 * locked, nothing changes and a warning is logged.
 */
using System;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class AdjustDamageAction : GameAction
    {
        public DealDamageAction DealDamageAction { get; protected set; }
        public int AdjustmentValue { get; protected set; }
        /// <summary>
        /// When true, AdjustmentValue is the new absolute amount rather than a delta.
        /// </summary>
        public bool SetToValue { get; protected set; }

		public AdjustDamageAction( GameController gameController, BaseController source, DealDamageAction dealDamageAction, int adjustmentValue, bool setToValue = false ) : base( gameController, source )
		{
            this.DealDamageAction = dealDamageAction;
            this.AdjustmentValue = adjustmentValue;
            this.SetToValue = setToValue;
		}

		public override void DoAction()
        {
            if(this.DealDamageAction.CanAmountBeAdjusted)
            {
                // Example: an amount of 3 with an adjustment of -1 gives 2 in relative mode. With
                // SetToValue and an adjustment of 1, the amount becomes 1.
                int newDamageAmount = (!this.SetToValue) ? this.DealDamageAction.Amount + this.AdjustmentValue : this.AdjustmentValue;
                // Passing !SetToValue means a set-to-value adjustment freezes the amount.
                // SetAmount checks the adjustable flag again before it writes.
                this.DealDamageAction.SetAmount(newDamageAmount, canBeAdjusted: !SetToValue);
            }
            else
            {
                Log.Warning("Attempted to adjust damage amount, but it was not allowed!");
            }
        }

		public override string ToString()
		{
			return string.Format( $"[{this.GetType().Name}: AdjustmentValue={this.AdjustmentValue}, DealDamageAction={this.DealDamageAction}]" );
		}
        
        public override string ToFriendlyString(bool past)
        {
            string verb = "";
            if(this.SetToValue)
            {
                verb = "set damage to";
            }
            else
            {
                string pastVerb = "";
                if (!past)
                {
                    pastVerb = this.AdjustmentValue > 0 ? "increases" : "reduces";
                }
                else
                {
                    pastVerb = this.AdjustmentValue > 0 ? "added" : "reduced";
                }
                verb = $"{pastVerb} damage by";
            }
            // Only the magnitude is printed because the verb already gives the direction. A zero
            // adjustment reads as "reduces" or "reduced".
            string adjustmentValueString = Math.Abs(this.AdjustmentValue).ToString();
            return $"{this.Title} {verb} {adjustmentValueString}.";
        }
    }
}
