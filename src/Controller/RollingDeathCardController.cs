/*
 * Defines a power card whose power runs the Rageborne nemesis's strike twice, each awaited before
 * the next. A mage may discard it early by spending 8 aether. CanResolveToDiscardEffect requires
 * at least 8 unrestricted aether, and ToDiscardEffect spends exactly that amount, tagged as
 * power-card discard aether.
 */
using System.Collections;
using System.Collections.Generic;

using Handelabra.AeonsEnd.Engine;
using Handelabra.AeonsEnd.Engine.Controller;
using Handelabra.AeonsEnd.Engine.Model;


namespace Handelabra.AeonsEnd.Engine.Controller
{
	public class RollingDeathCardController : NemesisCardController
	{
		public RollingDeathCardController(GameController gameController, NemesisCard nemesisCard) : base(gameController, nemesisCard)
		{

		}

        public override bool CanResolveToDiscardEffect(MageController mageResolvingEffect)
        {
            return mageResolvingEffect.AetherUnrestricted >= 8;
        }

        public override IEnumerator ToDiscardEffect(MageController mageResolvingEffect)
        {
            GameAction action = this.GameController.SpendAether(this, mageResolvingEffect, 8, AetherType.DiscardPowerCard.ToEnumerable());
            var routine = this.GameController.DoAction(action, true);
            this.GameController.ExhaustCoroutine(routine);
            yield return this.GameController.StartCoroutine(routine);
            yield break;
        }

        public override IEnumerator PowerEffect()
		{
			// The cast is repeated for each strike and needs the nemesis to be a
			// RageborneNemesisController, as in the Avatar of Wrath card.
			var routine = (this.NemesisController as RageborneNemesisController).RageborneStrike(true);
			this.GameController.ExhaustCoroutine(routine);
			yield return this.GameController.StartCoroutine(routine);

			routine = (this.NemesisController as RageborneNemesisController).RageborneStrike(true);
			this.GameController.ExhaustCoroutine(routine);
			yield return this.GameController.StartCoroutine(routine);

			yield break;
		}
	}
}
