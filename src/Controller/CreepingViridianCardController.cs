/*
 * Card whose discard cost is spending 7 aether by exhausting or discarding power cards, and whose
 * power effect gives tainted jades to hands and then runs the nemesis unique action once. Both
 * effects pass their work to GameController actions that are yielded in sequence.
 */
using System.Collections;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class CreepingViridianCardController : BlightLordNemesisCardController
    {
        public CreepingViridianCardController(GameController gameController, NemesisCard nemesisCard)
            : base(gameController, nemesisCard)
        {
        }

        /// <summary>
        /// The threshold must stay equal to the 7 spent in ToDiscardEffect; a mage with 6
        /// unrestricted aether fails this check.
        /// </summary>
        public override bool CanResolveToDiscardEffect(MageController mageResolvingEffect)
        {
            return mageResolvingEffect.AetherUnrestricted >= 7;
        }

        public override IEnumerator ToDiscardEffect(MageController mageResolvingEffect)
        {
            // spend 7 aether exhausting/discarding power cards
            var spendAetherAction = this.GameController.SpendAether(this, 
                                                                   mageResolvingEffect, 
                                                                   7, 
                                                                   AetherType.DiscardPowerCard.ToEnumerable());

            var coroutine = this.GameController.DoAction(spendAetherAction);
            this.GameController.ExhaustCoroutine(coroutine);
            yield return this.GameController.StartCoroutine(coroutine);
        }

        public override IEnumerator PowerEffect()
        {
            // Tainted Jades gains a tainted body in each hand and advances the Taint Track.
            var coroutine = this.BlightLord.GainTaintedJades(1, 
                                                             null, 
                                                             tt => tt.ToMage().Hand);
            this.GameController.ExhaustCoroutine(coroutine);
            yield return this.GameController.StartCoroutine(coroutine);

            // Built only after the jade step has been yielded, with an amount of 1.
            var action = this.GameController.NemesisUniqueAction(this, 1);

            coroutine = this.GameController.DoAction(action);
            this.GameController.ExhaustCoroutine(coroutine);
            yield return this.GameController.StartCoroutine(coroutine);
        }
    }
}
