/*
 * Adds or removes power tokens on a nemesis card and never stores a count below zero. Cards that
 * are not nemesis cards, or that have no power count, are left unchanged without a log entry.
 */
using System;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class AdjustPowerTokensAction : GameAction
    {
        public CardController CardWithPower { get; protected set; }
        public int AdjustmentValue { get; protected set; }

		public AdjustPowerTokensAction( GameController gameController, BaseController source, CardController cardWithPower, int adjustmentValue ) : base( gameController, source )
		{
            this.CardWithPower = cardWithPower;
            this.AdjustmentValue = adjustmentValue;
		}

		public override void DoAction()
		{
            // The cast gives null for any other card type, and that skips the whole adjustment.
            Model.NemesisCard card = this.CardWithPower.Card as Model.NemesisCard;
            if (card != null && card.PowerCount != null)
            {
                // Example: 2 tokens with -3 gives -1, so the else branch stores 0 and logs a
                // warning. With -2 the result 0 is stored directly.
                int newTotal = (int)card.PowerCount + this.AdjustmentValue;
                if(newTotal >= 0)
                {
                    card.SetPowerCount(newTotal);
                }
                else
                {
                    card.SetPowerCount(0);
                    Log.Warning("Power count should never be able to go less than 0");
                }
            }
        }

		public override string ToString()
		{
			return string.Format( "[{0}: CardWithPower={1}, AdjustmentValue={2}]", GetType().Name, CardWithPower.Identifier, AdjustmentValue );
		}
        public override string ToFriendlyString(bool past)
        {
            string verb = "";
            if(!past)
            {
                verb = (this.AdjustmentValue > 0) ? "adds" : "removes";
            }
            else
            {
                verb = (this.AdjustmentValue > 0) ? "added" : "removed";
            }
            string adjustmentString = Math.Abs(this.AdjustmentValue).ToString();
            // Only magnitudes above one take the plural, so an adjustment of 0 reads as "0 power
            // token".
            string tokenString = (Math.Abs(this.AdjustmentValue) > 1) ? "tokens" : "token";
            return $"{this.CardWithPower.Title} {verb} {adjustmentString} power {tokenString}.";
        }
    }
}
