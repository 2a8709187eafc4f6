/*
 * Opens one mage's breach through the breach controller held by the BreachAction base. It does
 * this only while the Breach model still has a rotation value, and otherwise logs a warning. It
 * also supplies debug text and player text in past or present tense.
 */
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
	public class OpenBreachAction : BreachAction
	{
		/// <summary>
		/// Gets the breach being opened
		/// </summary>
		public BreachController BreachBeingOpened
		{
			get
			{
				return BreachController;
			}
		}

		public OpenBreachAction(GameController gameController, BaseController source, BreachController breachToOpen)
			: base(gameController, source, breachToOpen)
		{
		}

		public override void DoAction()
		{
			Breach breachToOpen = BreachBeingOpened.BaseModel as Breach;
			// A null Rotation marks the breach as already open, so opening it again is skipped.
			if (breachToOpen.Rotation.HasValue)
			{
				BreachBeingOpened.PerformOpenBreach();
			}
			else
			{
				Log.Warning("Cannot open a breach that is already open");
			}
		}

		public override string ToString()
		{
			return "[" + GetType().Name + ": BreachBeingOpened=" + BreachBeingOpened.Identifier + "]";
		}

        public override string ToFriendlyString(bool past)
        {
            Breach breach = BreachBeingOpened.BaseModel as Breach;

            string isWas = past ? "was" : "is";

            return breach.OwnerMage.Title + "'s " + breach.Title + " " + isWas + " opened.";
        }
	}
}
