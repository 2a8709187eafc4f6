/*
 * A breach that can never be opened: a Before trigger cancels every open action aimed at it.
 * Non-delayed-targeting spell casts through it gain 1 damage, and it reports a damage adjustment
 * of 1 for any spell owning it. Focusing is limited to once per turn rather than to a closed
 * state. Focusing records a journal entry without changing the rotation, and opening does nothing.
 */
using System;
using System.Collections;
using Handelabra.AeonsEnd.Engine.Model;
using System.Linq;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class VortexBreachController : BreachController
    {
        public VortexBreachController(GameController gameController, Breach breach)
            : base(gameController, breach)
        {
            // Registered unconditionally, unlike the base class, which registers this ask only
            // when AdjustDamage has a value.
            AddToAskList(AskType.DamageAdjustmentAmount);
        }

        /// <summary>
        /// Allows one focus per turn whatever the open state is.
        /// </summary>
        public override bool CanBeFocused { get { return !HasBeenFocusedThisTurn; } }

        public override void AddTriggers()
        {
            // The base damage trigger is still added if the model carries an AdjustDamage value.
            base.AddTriggers();

            // Cancel any attempt to open this breach
            AddTrigger<OpenBreachAction>(cs => cs.BreachBeingOpened == this, cs => GameController.DoAction(GameController.CancelAction(this, cs)), TriggerTiming.Before);

            // Add 1 to Spell damage
            AddTrigger<CastSpellAction>(cs => cs.CastingBreaches.Contains(this) && !cs.SpellBeingCast.DelayedTargeting, IncreaseSpellDamageResponse, TriggerTiming.Before);
        }
        
        /// <summary>
        /// Returns 1 for any spell whose owner breaches include this one, regardless of activation,
        /// and null otherwise without consulting the base class.
        /// </summary>
        public override int? AskForDamageAdjustmentAmount(int? damageAmount = null, SpellPlayerCardController spellToCast = null, DamageTargetController target = null, CastSpellActivation activation = null, bool duringCast = false, bool assumeMaximumPossible = true)
        {
            if (spellToCast != null && spellToCast.OwnerBreachControllers.Contains(this))
                return 1;

            return null;
        }

        IEnumerator IncreaseSpellDamageResponse(CastSpellAction cs)
        {
            // Adds exactly 1 damage to the spell being cast, through a GameController action.
            var action = GameController.IncreaseSpellDamage(this, cs.SpellBeingCast, 1);
            var increaseSpellDamageCoroutine = GameController.DoAction(action);
            GameController.ExhaustCoroutine(increaseSpellDamageCoroutine);
            yield return GameController.StartCoroutine(increaseSpellDamageCoroutine);
        }

        public override void PerformFocusBreach()
        {
            // Journals a focus with identical old and new rotation values, leaving the rotation
            // untouched; the rotation must have a value here.
            Journal.RecordFocusBreachJournalEntry(GameController.Game, Breach, Breach.Rotation.Value, Breach.Rotation.Value);
        }

        /// <summary>
        /// Left empty, so opening this breach changes nothing.
        /// </summary>
        public override void PerformOpenBreach()
        {
        }
    }
}
