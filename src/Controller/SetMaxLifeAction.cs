/*
 * Sets a damage target's max life to a given value, which may be null, and when asked also sets
 * its current life to that same value.
 */
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class SetMaxLifeAction : GameAction
    {
        public DamageTargetController Target {get; protected set;}
        public int? LifeValue {get; protected set;}
        public bool AdjustCurrentLife { get; protected set; }

        public SetMaxLifeAction(GameController gameController, BaseController source, DamageTargetController target, int? lifeValue, bool adjustCurrentLife = false) : base(gameController, source)
        {
            this.Target = target;
            this.LifeValue = lifeValue;
            this.AdjustCurrentLife = adjustCurrentLife;
        }

        public override void DoAction()
        {
            Target.DamageTarget.SetMaxLife(LifeValue);

            // Current life changes only when AdjustCurrentLife is true, and then to the new max
            // exactly; setting max 12 on a target at 5 leaves life at 12.
            if(AdjustCurrentLife)
            {
                Target.DamageTarget.SetLife(LifeValue);
            }
        }

        public override string ToString()
        {
            return string.Format("[{0}: Target={1}, LifeValue={2}]", this.GetType().Name, Target.Identifier, LifeValue);
        }

        public override string ToFriendlyString(bool past)
        {
            // A null LifeValue is shown as 0 in the friendly text, while ToString prints it as
            // empty.
            string lifeVal = "0";
            if (LifeValue != null)
            {
                lifeVal = ((int)LifeValue).ToString();
            }

            string verbTense = past ? "was" : "is";
            return Target.Title + "'s max life " + verbTense + " set to " + lifeVal + ".";
        }
    }
}
