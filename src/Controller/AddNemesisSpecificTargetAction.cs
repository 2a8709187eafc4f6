/*
 * Puts a nemesis-specific damage target into play for the nemesis that owns this action. The
 * target either is built fresh from a max life, identifier and title, or is an existing
 * DamageTargetController being added again. Either way DoAction sets the target's life to MaxLife
 * before handing it to NemesisController.AddNemesisSpecificTarget.
 * RemoveNemesisSpecificTargetAction is the reverse step, so one controller instance can go out of
 * play and come back at full life.
 */
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class AddNemesisSpecificTargetAction : GameAction
    {
        /// <summary>
        /// Life used both as the maximum and as the starting life; it stays 0 if a reused
        /// controller has no MaxLife.
        /// </summary>
        public int MaxLife;
        public string TargetIdentifier;
        public string TargetTitle;
        public DamageTargetController NemesisSpecificTarget;

        /// <summary>
        /// Returns the NemesisController inherited from GameAction, so it depends on how the base
        /// resolves the source.
        /// </summary>
        public NemesisController NemesisAddingTargets
        {
            get
            {
                return this.NemesisController;
            }
        }

        public AddNemesisSpecificTargetAction(GameController gameController, BaseController source, int maxLife, string identifier, string title)
            : base(gameController, source)
        {
            this.MaxLife = maxLife;
            this.TargetIdentifier = identifier;
            this.TargetTitle = title;
        }

        /// <summary>
        /// Reuse path: TargetIdentifier and TargetTitle stay null, and the text falls back to the
        /// target's own Title.
        /// </summary>
        public AddNemesisSpecificTargetAction(GameController gameController, BaseController source, DamageTargetController damageTargetController)
            : base(gameController, source)
        {
            this.NemesisSpecificTarget = damageTargetController;
            if (damageTargetController.MaxLife != null)
            {
                this.MaxLife = damageTargetController.MaxLife.Value;
            }
        }

        public override void DoAction()
        {
            // If the target already exists it was removed before, so the same instance is added again.
            if (this.NemesisSpecificTarget == null)
            {
                DamageTarget dt = new DamageTarget();
                dt.SetMaxLife(this.MaxLife);
                dt.SetLife(this.MaxLife);
                dt.SetIdentifier(this.TargetIdentifier);
                dt.SetTitle(this.TargetTitle);
                this.NemesisSpecificTarget = new DamageTargetController(GameController, dt);
            }
            else
            {
                // A reused target gets its maximum and current life reset, so a target removed at
                // 2 of 8 life comes back at 8.
                this.NemesisSpecificTarget.DamageTarget.SetMaxLife(this.MaxLife);
                this.NemesisSpecificTarget.DamageTarget.SetLife(this.MaxLife);
            }
            this.NemesisAddingTargets.AddNemesisSpecificTarget(this.NemesisSpecificTarget);

        }

        public override string ToString()
        {
            return string.Format("[{0}: NemesisAddingTargets={1}, MaxLife={2}, TargetIdentifier={3}, TargetTitle={4}, NemesisSpecificTarget={5}]", this.GetType().Name, this.NemesisAddingTargets.Identifier, this.MaxLife, this.TargetIdentifier, this.TargetTitle, this.NemesisSpecificTarget);
        }

        public override string ToFriendlyString(bool past)
        {
            string title = this.TargetTitle;
            // Covers the reuse constructor, which never sets TargetTitle.
            if (title == null && this.NemesisSpecificTarget != null) title = this.NemesisSpecificTarget.Title;
            return this.NemesisController.Title + " adds " + title + ".";
        }
    }
}
