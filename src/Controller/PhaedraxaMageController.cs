/*
 * Gives this mage an ability that, for the turn it is used, cancels all damage dealt to Gravehold
 * or to any mage. UseAbility stores the turn index, and AskIfCanDealDamage compares it with the
 * current turn. A before-trigger on DealDamageAction cancels any damage that this check refuses
 * and adds the amount to a running per-turn total. A second trigger activates the ability
 * automatically when the next turn taker is being determined and enough charges are held, and a
 * third clears the index and the total after the end-of-turn state.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.AeonsEnd.Engine.Model;
using Handelabra.AeonsEnd.Engine;


namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class PhaedraxaMageController : MageController
    {
        /// <summary>
        /// Turn index on which prevention is active, or null when it is not; it is kept as a
        /// property rather than a field.
        /// </summary>
        private int? DamagePreventionTurnIndex
        {
            get { return GetPropertyInt("DamagePreventionTurnIndex"); }
            set { SetPropertyInt("DamagePreventionTurnIndex", value); }
        }

        public PhaedraxaMageController(GameController gameController, Mage mage)
            : base(gameController, mage)
        {
            // Setup that can only be done after the GameController is instantiated.
            AddToAskList(AskType.CanDealDamage);
        }

        public override void AddTriggers()
        {
            base.AddTriggers();
            AddTrigger<MoveCardAction>(m => HasEnoughChargesToActivateAbility() && m.MoveCardReason == MoveCardReason.DetermineNextTurnTaker && ShouldActivateAbilityDuringState(StateController), ActivateAbilityResponse, TriggerTiming.After, TriggerPriority.Standard);
            // This calls this controller's own AskIfCanDealDamage, so only a definite false
            // cancels the damage.
            AddTrigger<DealDamageAction>(dd => AskIfCanDealDamage(dd.DamageSource, dd.Amount, dd.DamageTarget).IsFalse(), PreventDamageResponse, TriggerTiming.Before, TriggerPriority.Standard);
            AddTrigger<ChangeStateAction>(a => DamagePreventionTurnIndex.HasValue && a.FromStateController.IsEndOfTurn, ResetDamagePreventionTurnIndexResponse, TriggerTiming.After, TriggerPriority.Standard);
            
        }

        private IEnumerator ActivateAbilityResponse(MoveCardAction action)
        {
            IEnumerator coroutine = GameController.ActivateAbility(this, this, true);
            GameController.ExhaustCoroutine(coroutine);
            yield return GameController.StartCoroutine(coroutine);
        }

        private IEnumerator PreventDamageResponse(DealDamageAction dd)
        {
            int damage = dd.Amount;
            // Running total of cancelled damage for the turn. For example, if hits of 3 and then 2
            // are cancelled, it reads 5.
            SetPropertyInt("DamagePreventedThisTurn", GetPropertyInt("DamagePreventedThisTurn", 0) + damage);
            var cancelDealDamage = GameController.CancelAction(this, dd);
            IEnumerator coroutine = GameController.DoAction(cancelDealDamage);
            GameController.ExhaustCoroutine(coroutine);
            yield return GameController.StartCoroutine(coroutine);
        }

        /// <summary>
        /// Both values are cleared together, so neither the prevention nor the running total
        /// carries into the next turn.
        /// </summary>
        private IEnumerator ResetDamagePreventionTurnIndexResponse(ChangeStateAction action)
        {
            DamagePreventionTurnIndex = null;
            SetPropertyInt("DamagePreventedThisTurn", 0);
            yield return null;
        }

        public override IEnumerator UseAbility()
        {
            // Using the ability only records the turn, and the damage check does the rest of the
            // work.
            DamagePreventionTurnIndex = GameController.TurnIndex;
            yield return null;
        }

        public override bool? AskIfCanDealDamage(IDamageSource source, int amount, DamageTargetController target)
        {
            //prevention of damage done to gravehold and mages
            var dmgPrevCheck = DamagePreventionTurnIndex.HasValueEqualTo(GameController.TurnIndex);
            // Damage to any other target, such as the nemesis or minions, falls through to the
            // base answer even on the protected turn.
            if (dmgPrevCheck && (target.IsGravehold || target.IsMage))
            {
                return false;
            }
            return base.AskIfCanDealDamage(source, amount, target);
        }
    }
}
