/*
 * Lets the decision makers continue past the current choices. Using it deactivates exclusive
 * activations and the non-exclusive, non-persistent ones found by FindActivations; if the
 * activation is grouped, only activations in its own group are included. On creation it subscribes
 * to GameController's deactivation event, and OnDeactivation unsubscribes it. After each
 * deactivation it checks whether any other non-persistent activation is still enabled or disabled
 * by a source. If none remain, it either uses itself or removes itself, unless its reason is the
 * night phase.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Handelabra.AeonsEnd.Engine.Model;
using Handelabra.AeonsEnd.Engine;
namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class ContinueActivation : Activation
    {
        public ContinueReason ContinueReason { get; private set; }

        /// <summary>
        /// The identifier depends only on the reason, so two continue activations with the same
        /// reason share an identifier.
        /// </summary>
        public override string InstanceIdentifier { get { return string.Format("Continue-{0}-", ContinueReason); } }

        /// <summary>
        /// This is true only while a self-triggered use or removal runs, and it stops
        /// DoActivationVoid from writing a journal entry for it.
        /// </summary>
        private bool IsSelfDeactivating { get; set; }

        public ContinueActivation(GameController gameController, BaseController source, IEnumerable<MageController> decisionMakers, ContinueReason continueReason) : base (gameController, source, decisionMakers, false, false, true)
        {
            ContinueReason = continueReason;
            GameController.OnDeactivationInvoker += CheckForSelfDeactivation;
            IsSelfDeactivating = false;
        }

        protected void CheckForSelfDeactivation(IEnumerable<Activation> deactivated)
        {
            // Once the activation is proceeding, further deactivations no longer trigger the
            // self-check.
            if (IsProceeding) return;
            bool othersRemain = GameController.Activations.Any(a => !a.IsPersistent && (a.IsEnabled || a.IsDisabledBySomeSource()) && a != this);
            // Night-phase continues never resolve themselves. They also stay put when the
            // deactivation being reported includes themselves.
            if (!deactivated.Contains(this) && ContinueReason != ContinueReason.NightPhase && !othersRemain)
            {
                IsSelfDeactivating = true;
                // If enabled, the activation acts as if used but without a journal entry. If
                // disabled, it just removes itself.
                if (IsEnabled)
                {
                    DoActivationVoid();
                }
                else
                {
                    DeactivateSelf();
                }
                IsSelfDeactivating = false;
            }
        }

        protected override bool ShouldBeEnabledNow()
        {
            // The activation is enabled only when every other enabled activation is optional. For
            // example, a single enabled mandatory activation keeps it disabled.
            return !GameController.Activations.Where(a => a != this && a.IsEnabled).Any(a => !a.IsOptional);
        }

        public override IEnumerator DoActivation()
        {
            DoActivationVoid();
            // All the work happens synchronously in DoActivationVoid, and the coroutine yields
            // only once.
            yield return null;
        }

        public void DoActivationVoid()
        {
            if (!IsSelfDeactivating) {
                RecordUseActivationJournalEntry();
            }
            IEnumerable<Activation> toDeactivate = FindActivations(a => !a.IsExclusive && !a.IsPersistent);
            if (IsGrouped)
            {
                toDeactivate = toDeactivate.Where(a => a.ActivationGroup == ActivationGroup);
            }

            // Exclusive activations are deactivated regardless of group. Only the non-exclusive
            // set is narrowed to this activation's group.
            GameController.Deactivate(this, a => a.IsExclusive);
            GameController.Deactivate(this, toDeactivate);
        }

		public override void OnDeactivation()
		{
            // Without this unsubscribe, CheckForSelfDeactivation would keep running on later
            // deactivations after this activation is gone.
            GameController.OnDeactivationInvoker -= CheckForSelfDeactivation;
		}

        public override string ToString()
        {
            return "[" + GetType().Name + ": InstanceIdentifier=" + InstanceIdentifier + " Title=" + Title + "]";
        }

        public override string ToFriendlyString()
        {
            return string.Format("Continue ({0})", this.ContinueReason);
        }
    }
}
