/*
 * Raises a damage target's life by an amount capped at its max life. The cap is worked out once,
 * when the action is built, and exhausted mages are left unchanged.
 */
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class GainLifeAction : GameAction
    {
        public DamageTargetController LifeGainer { get; protected set; }
        public int AmountIntended { get; protected set; }
        public int AmountActual { get; protected set; }

        public GainLifeAction(GameController gameController, BaseController source, DamageTargetController lifeGainer, int amount) : base(gameController, source)
        {
            this.LifeGainer = lifeGainer;
            AmountIntended = amount;
            // The cap applies only when both Life and MaxLife are set; at 7 of 10 life a gain of 5
            // gives AmountActual 3, while a target with no max gains the full amount.
            if(LifeGainer.Life != null && LifeGainer.MaxLife != null && LifeGainer.Life + AmountIntended > LifeGainer.MaxLife)
            {
                AmountActual = (int)LifeGainer.MaxLife - (int)LifeGainer.Life;
            }
            else
            {
                AmountActual = AmountIntended;
            }
        }

        public override void DoAction()
        {
            if(!(LifeGainer is MageController) || !(LifeGainer as MageController).IsExhausted)
            {
                // Uses the AmountActual fixed in the constructor, so life changes between
                // construction and DoAction are not capped again.
                LifeGainer.DamageTarget.SetLife(LifeGainer.Life.Value + AmountActual);
            }
            else
            {
                Log.Warning("Exhausted mages cannot gain life.");
            }
        }

        public override string ToString()
        {
            return string.Format("[{0}: LifeGainer={1}, Amount={2}]", this.GetType().Name, LifeGainer.Identifier, AmountIntended);
        }

        public override string ToFriendlyString(bool past)
        {
            string verbTense = past ? "gained" : "gains";
            // The friendly text reports the capped amount, while ToString shows the requested one.
            return string.Format("{0} {1} {2} life.", LifeGainer.Title, verbTense, AmountActual);
        }
    }
}
