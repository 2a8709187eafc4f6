/*
 * Blight Lord card whose discard cost is spending 8 aether by exhausting or discarding power
 * cards, and whose power effect runs the nemesis unique action twice in a row.
 */
using System.Collections;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class DreadPlinthCardController : BlightLordNemesisCardController
    {
        public DreadPlinthCardController(GameController gameController, NemesisCard nemesisCard)
            : base(gameController, nemesisCard)
        {
        }

        public override bool CanResolveToDiscardEffect(MageController mageResolvingEffect)
        {
            // Must match the 8 spent below; a mage with exactly 8 unrestricted aether passes, one
            // with 7 does not.
            return mageResolvingEffect.AetherUnrestricted >= 8;
        }

        public override IEnumerator ToDiscardEffect(MageController mageResolvingEffect)
        {
            // spend 8 aether exhausting/discarding power cards
            var spendAetherAction = this.GameController.SpendAether(this, 
                                                                   mageResolvingEffect, 
                                                                   8, 
                                                                   AetherType.DiscardPowerCard.ToEnumerable());

            var coroutine = this.GameController.DoAction(spendAetherAction);
            this.GameController.ExhaustCoroutine(coroutine);
            yield return this.GameController.StartCoroutine(coroutine);
        }

        public override IEnumerator PowerEffect()
        {
            // advance tainted track twice
            var action = this.GameController.NemesisUniqueAction(this, 1);

            var coroutine = this.GameController.DoAction(action);
            this.GameController.ExhaustCoroutine(coroutine);
            yield return this.GameController.StartCoroutine(coroutine);

            action = this.GameController.NemesisUniqueAction(this, 1);

            coroutine = this.GameController.DoAction(action);
            this.GameController.ExhaustCoroutine(coroutine);
            yield return this.GameController.StartCoroutine(coroutine);
        }
    }
}
