/*
 * Offers a mage's ability as an activation that is enabled only while the mage has enough charges
 * and the ability is usable. When it is chosen, DoActivation journals the use, spends all of the
 * mage's charges, withdraws itself (and the whole group if the rest is made only of continue
 * activations) if it is still waiting, then performs the ability. Each step runs as a game action
 * whose coroutine is exhausted and then started before the next step begins.
 */
using Handelabra.AeonsEnd.Engine.Model;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.AeonsEnd.Engine.Controller {
    public class AbilityActivation : Activation {
        #region Properties
        public MageController MageToUseAbility { get; private set; }
        /// <summary>
        /// The identifier combines a fixed tag with the mage's identifier, so two ability
        /// activations for the same mage produce the same value.
        /// </summary>
        public override string InstanceIdentifier { get { return "Ability-" + this.MageToUseAbility.Identifier + "-"; } }
        #endregion Properties

        public AbilityActivation(GameController gameController, BaseController source, IEnumerable<MageController> decisionMakers, MageController mageToUseAbility) : base(gameController, source, decisionMakers, false, false, true) {
            this.MageToUseAbility = mageToUseAbility;
        }

        protected override bool ShouldBeEnabledNow() {
            return MageToUseAbility.HasEnoughChargesToActivateAbility() && MageToUseAbility.IsAbilityUsable();
        }

        protected override string GetWarningOutput() {
            if(this.MageToUseAbility == null) {
                return "MageToUseAbility is null";
            }
            return null;
        }

        public override IEnumerator DoActivation() {
            this.RecordUseActivationJournalEntry(this.MageToUseAbility.Mage);

            // The adjustment is the negated current charge count, so a mage holding 5 charges gets
            // an adjustment of -5. All charges are spent, not a fixed cost.
            var discharge = this.GameController.AdjustCharges(this, this.MageToUseAbility, -this.MageToUseAbility.Charges, false);
            var routine = this.GameController.DoAction(discharge, true, true);
            GameController.ExhaustCoroutine(routine);
            yield return GameController.StartCoroutine(routine);

            if(this.IsWaiting) {
                var activationsToDeactivate = new List<Activation> { this };
                if(this.ActivationGroup != null) {
                    // True only when the group holds at least one ContinueActivation and every
                    // member other than this one is a ContinueActivation.
                    if(this.ActivationGroup.Activations.Any(a => a is ContinueActivation)
                        && !this.ActivationGroup.Activations.Any(a => a != this && !(a is ContinueActivation))) {
                        // If this ActivationGroup is a decision group, we should deactivate all parts of the group, not just this instance
                        activationsToDeactivate = this.ActivationGroup.Activations.ToList();
                    }
                }
                this.GameController.Deactivate(this, activationsToDeactivate);
            }
            var ability = this.GameController.UseAbility(this, this.MageToUseAbility);
            routine = this.GameController.DoAction(ability, true, true);
            GameController.ExhaustCoroutine(routine);
            yield return GameController.StartCoroutine(routine);
        }

        public override string ToString() {
            return this.GetType().Name + ": MageToUseAbility=" + this.MageToUseAbility.Identifier + "]";
        }

        public override string ToFriendlyString() {
            return "Use " + this.MageToUseAbility.Title + "'s " + this.MageToUseAbility.AbilityTitle + " ability";
        }
    }
}
