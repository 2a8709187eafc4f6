/*
 * Changes the nemesis's token count by a signed amount, after clamping removals so that the count
 * cannot fall below zero. The clamp runs in the constructor, so AdjustmentActual reflects the
 * count at the moment the action is created, not when it runs. DoAction applies only the clamped
 * amount, and the friendly text is also built from it.
 */
using System;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class AdjustNemesisTokensAction : GameAction
    {
        public NemesisController NemesisAdjustingTokens
        {
            get
            {
                return this.NemesisController;
            }
        }

        public int AdjustmentIntended { get; protected set; }

        /// <summary>
        /// Equals AdjustmentIntended unless clamping applied. Positive adjustments are never
        /// clamped.
        /// </summary>
        public int AdjustmentActual { get; protected set; }

        public AdjustNemesisTokensAction(GameController gameController, BaseController source, int adjustment)
            : base(gameController, source)
        {
            this.AdjustmentIntended = adjustment;
            this.AdjustmentActual = adjustment;
            // Example: the nemesis holds 2 tokens and the request is -5, so the actual adjustment
            // becomes -2 and the count ends at 0.
            if (AdjustmentIntended < 0 && this.NemesisController.Tokens + AdjustmentIntended < 0)
            {
                AdjustmentActual = -this.NemesisController.Tokens;
            }
        }

        public override void DoAction()
        {
            this.NemesisController.Nemesis.AdjustTokens(this.AdjustmentActual);
        }

        public override string ToString()
        {
            return string.Format("[{0}: NemesisAdjustingTokens={1}, AdjustmentIntended={2}, AdjustmentActual={3}]", this.GetType().Name, this.NemesisAdjustingTokens.Identifier, this.AdjustmentIntended, this.AdjustmentActual);
        }

        public override string ToFriendlyString(bool past)
        {
            string verb = "";
            if (past)
            {
                // Any value that is not positive, including 0, is worded as a removal.
                verb = this.AdjustmentActual > 0 ? "gained" : "removed";
            }else
            {
                verb = this.AdjustmentActual > 0 ? "gains" : "removes";
            }
            string amountString = Math.Abs(this.AdjustmentActual).ToString();
            string tokenTitle = this.NemesisController.NemesisTokenTitle != null ? this.NemesisController.NemesisTokenTitle + " " : "";
            // Singular only for a magnitude of 0 or 1. Example: -3 with token title "Rage" reads
            // "removes 3 Rage tokens."
            string plural = Math.Abs(this.AdjustmentActual) > 1 ? "tokens" : "token";
            return this.NemesisController.Title + " " + verb + " " + amountString + " " + tokenTitle + plural + ".";
        }
    }
}
