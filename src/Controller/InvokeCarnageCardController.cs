/*
 * Defines a power card whose power unleashes once, then deals 1 plus the nemesis's token count in
 * damage to a mage the players pick. A mage may discard it early by spending 7 aether.
 * CanResolveToDiscardEffect requires at least 7 unrestricted aether, and ToDiscardEffect spends
 * it, tagged as aether for discarding a power card.
 */
using System.Collections;
using System.Collections.Generic;

using Handelabra.AeonsEnd.Engine;
using Handelabra.AeonsEnd.Engine.Controller;
using Handelabra.AeonsEnd.Engine.Model;


namespace Handelabra.AeonsEnd.Engine.Controller
{
	public class InvokeCarnageCardController : NemesisCardController
	{
		public InvokeCarnageCardController(GameController gameController, NemesisCard nemesisCard) : base(gameController, nemesisCard)
		{

		}

        public override bool CanResolveToDiscardEffect(MageController mageResolvingEffect)
        {
            return mageResolvingEffect.AetherUnrestricted >= 7;
        }

        public override IEnumerator ToDiscardEffect(MageController mageResolvingEffect)
        {
            GameAction action = this.GameController.SpendAether(this, mageResolvingEffect, 7, AetherType.DiscardPowerCard.ToEnumerable());
            var routine = this.GameController.DoAction(action, true);
            this.GameController.ExhaustCoroutine(routine);
            yield return this.GameController.StartCoroutine(routine);
            yield break;
        }

        public override IEnumerator PowerEffect()
        {
			var unleashAction = this.GameController.Unleash(this);
			var routine = this.GameController.DoAction(unleashAction, true);
			this.GameController.ExhaustCoroutine(routine);
			yield return this.GameController.StartCoroutine(routine);


			// Tokens is read after the unleash above has resolved, so any tokens that unleash adds
			// raise the damage. For example, 2 tokens give 3 damage.
			var numDamage = 1 + this.NemesisController.Tokens;
			routine = this.GameController.SelectTargetAndDealDamage(this, this, numDamage, targetCriteria: (DamageTargetController dt) => dt.IsMage);
			this.GameController.ExhaustCoroutine(routine);
			yield return this.GameController.StartCoroutine(routine);

		}
    }
}
