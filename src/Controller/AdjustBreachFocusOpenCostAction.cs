/*
 * Records the breach controllers whose cost to focus or open is being changed, along with the
 * signed amount of the change, and describes them in debug and player-facing text. DoAction itself
 * changes no state, so the values are only held on the action for other code to read.
 */
using System.Collections.Generic;
using System.Collections;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class AdjustBreachFocusOpenCostAction : GameAction
    {
        public IEnumerable<BreachController> BreachCostsBeingAdjusted { get; protected set; }
        
        public int AdjustmentValue { get; protected set; }

        public AdjustBreachFocusOpenCostAction(GameController gameController, BaseController source, IEnumerable<BreachController> breachControllers, int adjustment) 
            : base(gameController, source)
        {
            // The sequence is stored as given and is not copied, so ToString enumerates it again
            // each time it is called.
            this.BreachCostsBeingAdjusted = breachControllers;
            this.AdjustmentValue = adjustment;
        }

        public override void DoAction()
        {
        }

        public override string ToString()
        {
            return string.Format("[{0}: BreachCostsBeingAdjusted={1}, AdjustmentValue={2}]", GetType().Name, BreachCostsBeingAdjusted.ToCommaList(),AdjustmentValue);
        }

        public override string ToFriendlyString(bool past)
        {
            string verb = past ? "adjusted" : "adjusts";
            // The adjustment is printed as a signed number, so a reduction reads as "by -1".
            return string.Format("{0} {1} the cost to focus/open breaches by {2}.", SourceString, verb, AdjustmentValue);
        }
    }
}
