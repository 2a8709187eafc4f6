/*
 * Groups related activations so that using one can limit or withdraw the others. Members join
 * through AddActivationToGroup, which also points each activation back at the group.
 * BeforeUseActivation counts a use and either disables the other members or, once the group should
 * end, deactivates them all. AfterUseActivation re-enables what remains and drives a group made
 * only of ContinueActivations forward. OnDeactivation prunes members and re-enables disabled
 * activations once the group is empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller {
    public class ActivationGroup : BaseController {
        #region Properties
        private List<Activation> _activations;
        /// <summary>
        /// Static counter shared by every group in the process. Each constructor takes the current
        /// value and increments it, so groups get 0, 1, 2 in creation order.
        /// </summary>
        private static int NextGroupIndex = 0;
        public override BaseModel BaseModel { get { return null; } }
        public IEnumerable<Activation> Activations { get { return this._activations; } }
        public int GroupIndex { get; private set; }
        public int? NumberOfActivationsToUse { get; private set; }
        public int NumberOfActivationsUsed {
            get;
            private set;
        }
        /// <summary>
        /// Null when there is no limit. With a limit of 2 and one use counted, it returns 1.
        /// </summary>
        public int? NumberOfActivationsToUseRemaining {
            get {
                if(this.NumberOfActivationsToUse != null) {
                    return this.NumberOfActivationsToUse.Value - this.NumberOfActivationsUsed;
                }
                return null;
            }
        }
        public bool IsFinished {
            get {
                // A group with no members, or with none still activated, counts as finished.
                return !(this.Activations.Any(a => a.IsActivated));
            }
        }
        public BaseController SourceController { get; private set; }
        #endregion Properties

        #region Constructors
        public ActivationGroup(GameController gameController, BaseController source, int? numberOfActivationsTouse = null) : base(gameController) {
            _activations = new List<Activation>();
            this.GroupIndex = NextGroupIndex++;
            NumberOfActivationsToUse = numberOfActivationsTouse;
            this.SourceController = source;
        }
        #endregion Constructors

        public void AddActivationToGroup(Activation activation) {
            // Adding the same activation again is ignored, leaving a single list entry.
            if(!this._activations.Contains(activation)) {

                this._activations.Add(activation);
                activation.SetActivationGroup(this);
            }
        }
        public void OnDeactivation(Activation activation) {
            if(this._activations.Contains(activation)) {
                this._activations.Remove(activation);
            }
            // Re-enabling waits until the last member leaves, and only runs if some controller
            // activation reports being disabled by this group.
            if(!this.Activations.Any() && this.GameController.Activations.Any(a => a.IsDisabledBy(this))) {
                // Enable all other activations that were disabled.
                this.GameController.EnableActivations(this, a => true);
            }
        }

        public IEnumerator BeforeUseActivation(Activation activation) {
            if(this._activations.Contains(activation)) {
                // A CastSpellActivation with delayed targeting does not count toward the limit
                // here.
                if(!(activation is CastSpellActivation) || !((CastSpellActivation)activation).DelayedTargeting) {
                    NumberOfActivationsUsed++;
                }
                if(!this.ShouldEndGroup()) {
                    // We aren't done with this group of activations yet, so keep the remaining available activations enabled.
                    this.GameController.DisableActivations(this, a => a != activation && this.Activations.Contains(a), false);
                } else {
                    this.DeactivateOthers(activation);
                    if(activation.IsActivated) {
                        activation.ShouldRecordUseActivationJournalEntryIfDeactivated = true;
                        activation.DeactivateSelf();
                    }
                }
            }

            yield return null;
        }

        public IEnumerator AfterUseActivation(Activation activation) {
            if(this.Activations.Any(a => a is ContinueActivation)) {
                // A group made only of ContinueActivations is advanced automatically: the first
                // one is enabled and its Proceed routine is run to completion.
                if(this.Activations.All(a => a is ContinueActivation)) {
                    ContinueActivation continueAct = this.Activations.First() as ContinueActivation;
                    this.GameController.EnableActivations(this, a => a == continueAct);
                    var routine = continueAct.Proceed();
                    GameController.ExhaustCoroutine(routine);
                    yield return GameController.StartCoroutine(routine);
                }
            }
            if(this.ShouldEndGroup()) {
                this.GameController.EnableActivations(this, a => true);
            } else {
                this.GameController.EnableActivations(this, a => a != activation && this.Activations.Contains(a));
            }
        }

        public void DeactivateOthers(Activation activation) {
            // Selects activations by IsPartOfGroup across all controller activations, rather than
            // by this group's own list.
            this.GameController.Deactivate(this, a => a != activation && a.IsPartOfGroup(this));
        }

        private bool ShouldEndGroup() {
            // Parsed as (no limit and no members) or (uses equal the limit). With a limit of 2 and
            // 2 uses, the group ends. With no limit, it ends only once every member has left,
            // because a count never equals a null limit.
            return this.NumberOfActivationsToUse == null && !this.Activations.Any() || (this.NumberOfActivationsUsed == NumberOfActivationsToUse);
        }

        public bool IsInGroup(Activation activation) {
            return this._activations.Contains(activation);
        }
    }
}
