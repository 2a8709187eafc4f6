/*
 * Makes a spell that, when cast, may spend one of the caster's charges and then deals 2 extra
 * damage. Cast runs before damage because ShouldCastBeforeDamage is true, and it sets
 * DidSpendAnyCharges when a charge was really spent. The damage-source trigger reads that flag,
 * resets it and raises the damage by 2. AskForDamageAdjustmentAmount reports the same +2 ahead of
 * time.
 */
using System.Collections;
using System.Collections.Generic;

using Handelabra.AeonsEnd.Engine.Model;
using Handelabra.AeonsEnd.Engine.Controller;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class PhoenixFlameCardController : SpellPlayerCardController
    {
        /// <summary>
        /// Set by Cast and reset by the damage trigger; the trigger only fires while it is true.
        /// </summary>
        public bool DidSpendAnyCharges = false;

        public PhoenixFlameCardController(GameController gameController, PlayerCard playerCard)
            : base(gameController, playerCard)
        {
            AddToAskList(AskType.DamageAdjustmentAmount);
        }

        public override void AddTriggers()
        {
            AddDamageSourceTrigger((DealDamageAction dd) => dd.SourceSpellController == this && DidSpendAnyCharges, IncreaseDamageResponse);
        }

        public override bool ShouldCastBeforeDamage
        {
            get
            {
                return true;
            }
        }
        public override IEnumerator Cast(MageController mageController, DamageTargetController damageTarget, List<BreachController> breaches)
        {
            // With no charges, nothing is offered and the flag keeps its value.
            if(mageController.Charges > 0)
            {
                List<SpendChargesActivation> storedResults = new List<SpendChargesActivation>();
                IEnumerator coroutine = GameController.ActivateSpendCharges(this, mageController, 1, true, storedResults);
                GameController.ExhaustCoroutine(coroutine);
                yield return GameController.StartCoroutine(coroutine);
                // The flag depends on the recorded activations, so declining to spend leaves no
                // bonus.
                DidSpendAnyCharges = DidSpendCharges(storedResults);
            }
        }
        private IEnumerator IncreaseDamageResponse(DealDamageAction dd)
        {
            // Reset before the adjustment so the bonus applies to one damage event only.
            DidSpendAnyCharges = false;

            IEnumerator coroutine = GameController.DoAction(GameController.AdjustDamageAmount(this, dd, 2, false), true);
            GameController.ExhaustCoroutine(coroutine);
            yield return GameController.StartCoroutine(coroutine);
        }

        public override int? AskForDamageAdjustmentAmount(int? damageAmount = default(int?), SpellPlayerCardController spellToCast = null, DamageTargetController target = null, CastSpellActivation activation = null, bool duringCast = false, bool assumeMaximumPossible = true)
        {
            // Reports +2 if a charge could be spent for this spell under the maximum-possible
            // assumption, or if one already has been.
            if((assumeMaximumPossible && spellToCast == this && MageController.Charges > 0) || DidSpendAnyCharges)
            {
                return 2;
            }
            return base.AskForDamageAdjustmentAmount(damageAmount, spellToCast, target, activation, duringCast, assumeMaximumPossible);
        }
    }
}
