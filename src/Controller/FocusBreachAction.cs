/*
 * Focuses one mage's breach. The breach controller is held by the BreachAction base. The action
 * checks the Breach model to confirm the breach still has a rotation, then asks the controller to
 * perform the focus. It also builds debug and player-facing descriptions.
 */
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
	public class FocusBreachAction : BreachAction
	{
		/// <summary>
		/// Gets the breach being focused
		/// </summary>
		public BreachController BreachBeingFocused
		{
			get
			{
				return BreachController;
			}
		}

		public FocusBreachAction(GameController gameController, BaseController source, BreachController breachToFocus)
			: base(gameController, source, breachToFocus)
		{
		}

		public override void DoAction()
		{
			Breach breachToFocus = BreachBeingFocused.BaseModel as Breach;
			// A breach with no Rotation value counts as open, so it is logged as a warning instead
			// of being focused.
			if (breachToFocus.Rotation.HasValue)
			{
				BreachBeingFocused.PerformFocusBreach();
			}
			else
			{
				Log.Warning("Cannot focus a breach that is already open");
			}
		}

		public override string ToString()
		{
			return "[" + GetType().Name + ": BreachBeingFocused=" + BreachBeingFocused.Identifier + "]";
		}

        public override string ToFriendlyString(bool past)
        {
            Breach breach = BreachBeingFocused.BaseModel as Breach;

            string isWas = past ? "was" : "is";

            return string.Format("{0}'s {1} {2} focused to rotation {3}.", breach.OwnerMage.Title, breach.Title, isWas, breach.Rotation);
        }
	}
}
