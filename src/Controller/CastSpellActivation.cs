/*
 * Lets a mage cast a prepped spell, possibly several times, at a chosen damage target, and
 * coordinates the cast with the other activations around it. The view supplies a target through
 * GiveInfo, which checks it against RequiredTargetChoices. DoActivation then disables other
 * activations, runs the cast through GameController, and either retires this activation or resets
 * it for another cast. Delayed targeting splits a cast into two passes: DelayedTargeting,
 * UsesDelayedTargeting and the spell's own DelayedTargeting flag decide which pass is running,
 * through SpellReadyToTarget. NumberOfTimesCast compared with MaximumNumberOfTimes decides whether
 * the spell is discarded and whether the activation stays available.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
	public class CastSpellActivation : Activation
	{
        #region Fields
        /// <summary>
        /// Set from the constructor. It lets the spell be discarded only on its last allowed cast;
        /// see WillSpellBeDiscarded.
        /// </summary>
        private bool ShouldDiscard;
        #endregion

        #region Properties
        public MageController MageToCastSpell { get; private set; }
        public SpellPlayerCardController SpellToCast { get; private set; }
        public DamageTargetController DamageTarget { get; private set; }
        /// <summary>
        /// Incremented at the start of each DoActivation. In the multicast delayed path it is
        /// decremented again, so that pass does not use up a cast.
        /// </summary>
        public int NumberOfTimesCast { get; private set; }
        /// <summary>
        /// Cast limit given to the constructor, 1 by default. Reaching it makes the current cast
        /// the last one.
        /// </summary>
        public int MaximumNumberOfTimes { get; private set; }
        public override bool IsOptional
        {
            get
            {
                // When the spell sits in breaches, the cast is optional only if every one of those
                // breaches is open or no cast is under way according to StateController. In every
                // other case the base rule applies.
                if (SpellToCast.OwnerBreachControllers != null && SpellToCast.OwnerBreachControllers.Any())
                {
                    return SpellToCast.OwnerBreachControllers.All(b => b.IsOpen) || !GameController.StateController.IsCasting;
                }

                return base.IsOptional;
            }
        }

        //Used to determine whether or not to disable activations if not delayed Otherwise normal CastSpellActivations have their half 'cast' half 'delayed' state disabled for each other.
        public bool IsCastingSpell { get; private set; }

        //If Multicast was used, this cast is Delayed
        public bool DelayedTargeting { get; private set; }

        //Used to middle-line spells with targeted or not.
        public bool UsesDelayedTargeting { get; private set; } 

        //ready to target this spell?
        public bool SpellReadyToTarget
        {
            get
            {
                // True while this activation's delayed mode differs from the spell's own flag. For
                // example, UsesDelayedTargeting true with the spell's DelayedTargeting false gives
                // true.
                return UsesDelayedTargeting != SpellToCast.DelayedTargeting;
            }
        }

        public override string InstanceIdentifier
        {
            get
            {
                // Keyed only on the spell instance, so all cast activations for the same spell
                // instance share this identifier.
                return "CastSpell-" + SpellToCast.IdentifierAndInstance + "-";
            }
        }

        //Used by SelectLocationDecision
        public List<DamageTargetController> RequiredTargetChoices { get; private set; }

        //Used by Jinx: Void Bringer to forcibly apply the last char of a spell she cast.
        public Func<SpellPlayerCardController, IEnumerator> CastSpellResponse { get; private set; }

        #endregion

        #region Constructors

        /// <summary>
        /// When no mage is passed, the spell's owning mage casts it. Both delay flags start equal,
        /// so at first SpellReadyToTarget depends only on the spell's own flag.
        /// </summary>
        public CastSpellActivation(GameController gameController, BaseController source, IEnumerable<MageController> decisionMakers, MageController mageToCastSpell,
            SpellPlayerCardController spellToCast, int numberOfTimesToCastSpell = 1, bool isExclusive = false, bool delayedTargeting = false, bool shouldDiscard = true, 
            List<DamageTargetController> requiredTargetChoices = null, Func<SpellPlayerCardController, IEnumerator> castSpellResponse = null)
            : base(gameController, source, decisionMakers, false, isExclusive)
        {
            MageToCastSpell = mageToCastSpell;
            SpellToCast = spellToCast;
            NumberOfTimesCast = 0;
            MaximumNumberOfTimes = numberOfTimesToCastSpell;
            if (MageToCastSpell == null)
            {
                MageToCastSpell = SpellToCast.OwnerMageController;
            }
            DelayedTargeting = delayedTargeting;
            UsesDelayedTargeting = delayedTargeting;      //starts as the same as the delayed targeting state.
            ShouldDiscard = shouldDiscard;
            RequiredTargetChoices = requiredTargetChoices;
            CastSpellResponse = castSpellResponse;
        }

        #endregion

        #region Methods
        /// <summary>
        /// Always marks the info as given. Under delayed targeting the passed target is ignored. A
        /// target outside the required choices is logged, and the previous DamageTarget is kept.
        /// </summary>
        public void GiveInfo(DamageTargetController damageTarget)
        {
            HasViewGivenInfo = true;
            if (!DelayedTargeting)
            {
                if (IsTargetAllowed(damageTarget))  
                {
                    DamageTarget = damageTarget;
                }
                else
                {
                    Log.Warning(damageTarget.Identifier + " is not one of the required targets for this spell: " + RequiredTargetChoices.Select(dt => dt.Identifier).ToCommaList());
                }
            }
        }

		protected override bool ShouldBeEnabledNow()
		{
		    // The card that created this activation may veto it. The activation also stays
		    // disabled while its own cast is resolving, so it cannot be reused mid-cast.
		    if (SourceCardController != null && !SourceCardController.ShouldOwnedActivationsBeEnabled(this))
		    {
		        return false;
            }
            if (IsCastingSpell)
		    {
		        return false;
		    }
		    return true;
		}

		protected override string GetWarningOutput()
		{
			if (SpellToCast == null)
			{
				return "SpellToCast is null";
			}
			if (DamageTarget == null && SpellToCast.Damage > 0 && !DelayedTargeting) //Delayed will have the target selected later.
			{
				return "DamageTarget is null";
			}
			return null;
		}

		/// <summary>
		/// isLast is computed after the increment. With MaximumNumberOfTimes 2, the first call
		/// raises NumberOfTimesCast to 1, which is not last, and the second raises it to 2, which
		/// is last.
		/// </summary>
		public override IEnumerator DoActivation()
		{
			// Record journal entry
			RecordUseActivationJournalEntry(MageToCastSpell.Mage, card: SpellToCast.PlayerCard, damageTarget: DamageTarget?.DamageTarget);
			
			IEnumerator coroutine = null;
		    GameAction gameAction;

            //If the mage won't be able to cast this spell again, record that now.
            var isLast = ++NumberOfTimesCast >= MaximumNumberOfTimes;
		    //in either case (last, or not last) we want to disable activations until after the spell has been resolved.
            IsCastingSpell = true;
		    // Other activations are disabled except on the pass where delayed targeting is in use
		    // and the spell is ready to target. The final argument is true only when delayed
		    // targeting is in use and the spell is not yet ready.
		    if (UsesDelayedTargeting == false || SpellReadyToTarget == false)
		    {
                this.GameController.DisableActivations(this, a => a != this, UsesDelayedTargeting && SpellReadyToTarget == false);
            }
			// WillSpellBeDiscarded reads the already incremented count, so only the last cast can
			// discard the spell, and only when ShouldDiscard is set.
			gameAction = GameController.CastSpell(this, MageToCastSpell, SpellToCast, DamageTarget, WillSpellBeDiscarded());
			coroutine = GameController.DoAction(gameAction);
			ExhaustCoroutine(coroutine);
			yield return StartCoroutine(coroutine);
		    // Cleared before EnableSelf, because ShouldBeEnabledNow returns false while
		    // IsCastingSpell is set.
		    IsCastingSpell = false;
		    EnableSelf();

			// The activation retires when the spell is not in a breach or this was the last cast.
			// The exception is the delayed-targeting pass on which the spell is ready to target.
			if ((SpellToCast.OwnerLocationController.IsBreach == false || isLast) && (UsesDelayedTargeting == false || SpellReadyToTarget == false))
			{
                // Deactivate self if this isn't a breach or this was the last cast
                DeactivateSelf();


                if (SpellToCast.OwnerLocationController.IsBreach == false)
                {
                    // The spell has left its breach, so every other cast activation for the same
                    // spell is deactivated too.
                    var selfActivations = GameController.Activations.Where(a => a != this && a is CastSpellActivation && (a as CastSpellActivation).SpellToCast == SpellToCast);

                    GameController.Deactivate(this, selfActivations);
                }
            }
            else
            {
                // The activation stays available, so its sibling options in the same group are
                // withdrawn.
                if (this.ActivationGroup != null)
                {
                    ActivationGroup.DeactivateOthers(this);
                }

			    var usingDelayedTargeting = false;
                // On a multicast, a cast that was already delayed gives its count back. A cast
                // that only uses delayed targeting switches DelayedTargeting on for the next pass.
                if (MaximumNumberOfTimes > 1)
                {
                    //for multicast, the conditions are slightly different since the 'last' breach is only given via info.
                    if (DelayedTargeting)
                    {
                        NumberOfTimesCast -= 1;
                    }
                    else if (UsesDelayedTargeting)
                    {
                        usingDelayedTargeting = true;
                    }
                }
				// Clearing the target and the info flag makes the view supply a fresh target for
				// the next cast.
				DamageTarget = null;
				HasViewGivenInfo = false;
			    DelayedTargeting = usingDelayedTargeting;
			}
		    // Same condition as the disable step. The activations disabled earlier are re-enabled
		    // here, after any CastSpellResponse has run on the spell.
		    if (UsesDelayedTargeting == false || SpellReadyToTarget == false)
		    {
                if (CastSpellResponse != null)
                {
                    coroutine = CastSpellResponse(SpellToCast);
                    ExhaustCoroutine(coroutine);
                    yield return StartCoroutine(coroutine);
                }
                this.GameController.EnableActivations(this, a => true);
            }
        }

	    public override string ToString()
		{
			return "[" + GetType().Name + ": SpellToCast=" + SpellToCast.Identifier + "]";
		}

		public override string ToFriendlyString()
		{
			return "Cast " + SpellToCast.Title;
		}

		public IEnumerable<DamageTargetController> FindValidDamageTargets()
		{
			// Only targets that are nemeses, nemesis cards or nemesis-specific targets, and that
			// are currently targetable.
			return FindDamageTargetControllers(t => (t.IsNemesis || t.IsNemesisCard || t.IsNemesisSpecificTarget) && t.IsTargettable);
		}

		public int? GetDamageAmountPreview(DamageTargetController target, bool assumeMaximumPossible = true)
		{
			// With no target passed, the preview uses the currently chosen DamageTarget, which may
			// itself be null.
			if (target == null)
			{
				target = DamageTarget;
			}
			return GameController.GetDamageAmountPreview(null, SpellToCast, target, this, false, assumeMaximumPossible);
        }

		#endregion

		#region Helpers

        public bool IsTargetAllowed(DamageTargetController damageTarget)
        {
            // A target is allowed when there is no requirement list, when the list contains it, or
            // when no listed choice is still a turn taker or an in-play card. A list whose cards
            // have all left play therefore no longer restricts the choice.
            if (this.RequiredTargetChoices == null || this.RequiredTargetChoices.Contains(damageTarget) || !this.RequiredTargetChoices.ToList().Any(t => t.IsTurnTakerController || (t.IsCardController && ((CardController)t).IsInPlay)))
            {
                return true;
            }

            return false;
        }

        public bool WillSpellBeDiscarded()
        {
            // For example, with a maximum of 2 this is false after the first cast and true after
            // the second when ShouldDiscard is set.
            return NumberOfTimesCast >= MaximumNumberOfTimes && ShouldDiscard;
        }
	    #endregion
	}
}
