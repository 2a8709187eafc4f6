/*
 * Lets a mage pay aether to either open or focus one of their breaches. The view calls GiveInfo
 * with its choice, and the choice is accepted only when the breach has a rotation and the matching
 * cost is affordable. GetWarningOutput reports a choice that is missing or no longer affordable.
 * DoActivation then spends the open or focus cost and runs the matching GameController action, and
 * it turns the choice into an open whenever the breach sits at rotation zero.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class BreachActivation : Activation
    {
        public BreachController BreachToActivate { get; private set; }
        public bool? OpenBreach { get; private set; }

        /// <summary>
        /// Combines the owner mage's identifier and the breach's identifier and ends with a dash,
        /// so breaches of different mages stay distinct even when their own identifiers match.
        /// </summary>
        public override string InstanceIdentifier => "Breach-" + BreachToActivate.OwnerMageController.Identifier + "-" + BreachToActivate.Identifier + "-";

        /// <summary>
        /// In the positions where SelectionActivation passes isExclusive and isOptional, this
        /// constructor passes false and true.
        /// </summary>
        public BreachActivation(GameController gameController, BaseController source, IEnumerable<MageController> decisionMakers, BreachController breachToActivate) :
            base(gameController, source, decisionMakers, false, false, true)
        {
            BreachToActivate = breachToActivate;
        }

        /// <summary>
        /// Stays enabled while at least one of the two actions is affordable; GiveInfo later fixes
        /// which one is taken.
        /// </summary>
        protected override bool ShouldBeEnabledNow()
        {
            return (IsValidFocus() || IsValidOpen());
        }

        //Determine if this breach can be opened or focused: determined by rotation and cost
        public bool IsValidOpen()
        {
            // A null Rotation rules the breach out entirely. With an OpenCost of 3, 3 unrestricted
            // aether passes and 2 fails.
            return BreachToActivate.Rotation != null && GameController.MageController.AetherUnrestricted >= BreachToActivate.OpenCost;
        }

        public bool IsValidFocus()
        {
            return BreachToActivate.Rotation != null && GameController.MageController.AetherUnrestricted >= BreachToActivate.FocusCost;
        }

        public void GiveInfo(bool shouldOpenBreach)
        {
            // A rejected choice logs an error and leaves OpenBreach and HasViewGivenInfo as they
            // were, so an earlier accepted choice still stands.
            if ((shouldOpenBreach && IsValidOpen()) || (!shouldOpenBreach && IsValidFocus()))
            {
                HasViewGivenInfo = true;
                OpenBreach = shouldOpenBreach;
            }
            else
            {
                if (shouldOpenBreach)
                {
                    Log.Error("View tried to GiveInfo to open a breach, but this breach cannot be opened right now.");
                }
                else
                {
                    Log.Error("View tried to GiveInfo to focus a breach, but this breach cannot be focused right now.");
                }
            }
        }

        protected override string GetWarningOutput()
        {
            if (BreachToActivate == null)
            {
                return "BreachToActivate is null";
            }

            // The checks run in order and return the first problem found. Affordability is tested
            // again at call time rather than taken from GiveInfo.
            if (OpenBreach == null)
            {
                return "GiveInfo(bool) was not called";
            }

            if (OpenBreach.Value && !IsValidOpen())
            {
                return "OpenBreach was set to true even though the breach cannot be opened";
            }

            if (!OpenBreach.Value && !IsValidFocus())
            {
                return "OpenBreach was set to false even though the breach cannot be focused";
            }

            return null;
        }


        public override IEnumerator DoActivation()
        {
            // Record Journal Entry with the value of OpenBreach before it gets set to true if its being rotated open
            RecordUseActivationJournalEntry(null, BreachToActivate.Breach, OpenBreach);

            // check if we should open instead of focus
            if (BreachToActivate.Rotation == 0)
                OpenBreach = true;

            IEnumerator routine = null;
            GameAction action = null;

            // OpenBreach must hold a value here unless the rotation was zero; GetWarningOutput
            // reports the case where GiveInfo was never called.
            if (OpenBreach.Value)
            {
                // Only the open path deactivates this activation, and it does so before paying;
                // the focus path leaves the activation active.
                DeactivateSelf();
                // The cost is paid and its coroutine finished before the open action is even
                // built, so OpenBreach runs after the aether has been spent.
                routine = GameController.DoAction(GameController.SpendAether(this, BreachToActivate.OwnerMageController, (int)BreachToActivate.OpenCost, AetherType.OpenBreach.ToEnumerable()));
                GameController.ExhaustCoroutine(routine);
                yield return GameController.StartCoroutine(routine);

                action = this.GameController.OpenBreach(SourceController, BreachToActivate);
            }
            else
            {
                routine = GameController.DoAction(GameController.SpendAether(this, BreachToActivate.OwnerMageController, (int)BreachToActivate.FocusCost, AetherType.FocusBreach.ToEnumerable()));
                GameController.ExhaustCoroutine(routine);
                yield return GameController.StartCoroutine(routine);

                action = GameController.FocusBreach(SourceController, BreachToActivate);
            }

            // The open or focus action runs last, after its matching spend has completed.
            routine = GameController.DoAction(action);
            GameController.ExhaustCoroutine(routine);
            yield return GameController.StartCoroutine(routine);
        }

        public override string ToString()
        {
            return GetType().Name + ": BreachToActivate=" + BreachToActivate.Identifier + "]";
        }


        public override string ToFriendlyString()
        {
            string focusOrOpen = "Focus or Open";
            if (OpenBreach != null)
            {
                focusOrOpen = OpenBreach.Value ? "Open" : "Focus";
            }

            return focusOrOpen + " " + BreachToActivate.Title;
        }

        /// <summary>
        /// Reads the flag of the breach passed in, not the flag of BreachToActivate.
        /// </summary>
        public bool CanBeFocused(BreachController breach)
        {
            return breach.CanBeFocused;
        }
    }
}
