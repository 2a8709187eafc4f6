/*
 * Defines a power card whose power unleashes four times. A mage may discard it early by paying 4
 * charges: CanResolveToDiscardEffect requires at least 4, and ToDiscardEffect removes them.
 */
using System.Collections;
using System.Collections.Generic;

using Handelabra.AeonsEnd.Engine;
using Handelabra.AeonsEnd.Engine.Controller;
using Handelabra.AeonsEnd.Engine.Model;


namespace Handelabra.AeonsEnd.Engine.Controller
{
	public class BloodCryCardController : NemesisCardController
	{
		public BloodCryCardController(GameController gameController, NemesisCard nemesisCard) : base(gameController, nemesisCard)
		{

		}

        public override bool CanResolveToDiscardEffect(MageController mageResolvingEffect)
        {
			return mageResolvingEffect.Charges >=4;
        }

        public override IEnumerator ToDiscardEffect(MageController mageResolvingEffect)
        {
            // Passing -4 removes the same 4 charges the check above requires, so a mage with 5
            // charges ends with 1.
            var action = this.GameController.AdjustCharges(this, mageResolvingEffect, -4);
            var routine = this.GameController.DoAction(action, true);
            this.GameController.ExhaustCoroutine(routine);
            yield return this.GameController.StartCoroutine(routine);

			yield break;
        }

        public override IEnumerator PowerEffect()
		{
            // Each unleash is started and yielded before the next one is built, so all four
            // resolve in order.
            for(int i = 0;i < 4;i++)
            {
                var unleashAction = this.GameController.Unleash(this);
                var routine = this.GameController.DoAction(unleashAction, true);
                this.GameController.ExhaustCoroutine(routine);
                yield return this.GameController.StartCoroutine(routine);
            }
		}
    }
}
