/*
 * Takes a nemesis-specific damage target out of play by passing the controller to the nemesis's
 * RemoveNemesisSpecificTarget. The same controller instance can later be given to
 * AddNemesisSpecificTargetAction, which adds it again and resets its life to its stored maximum.
 */
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class RemoveNemesisSpecificTargetAction : GameAction
    {
        /// <summary>
        /// Needed by DoAction, ToString and ToFriendlyString. A null value would fail in ToString
        /// and ToFriendlyString.
        /// </summary>
        public DamageTargetController NemesisSpecificTarget;
        public NemesisController NemesisRemovingTargets
        {
            get
            {
                return this.NemesisController;
            }
        }

        public RemoveNemesisSpecificTargetAction(GameController gameController, BaseController source, DamageTargetController damageTargetController)
            : base(gameController, source)
        {
            this.NemesisSpecificTarget = damageTargetController;
        }

        public override void DoAction()
        {
            this.NemesisRemovingTargets.RemoveNemesisSpecificTarget(this.NemesisSpecificTarget);
        }

        public override string ToString()
        {
            return string.Format("[{0}: NemesisRemovingingTargets={1}, NemesisSpecificTarget={2}]", this.GetType().Name, this.NemesisRemovingTargets.Identifier, this.NemesisSpecificTarget);
        }

        public override string ToFriendlyString(bool past)
        {
            // The title comes from the target controller itself, because this action stores no
            // separate title.
            return this.NemesisController.Title + " removes " + this.NemesisSpecificTarget.Title + ".";
        }
    }
}
