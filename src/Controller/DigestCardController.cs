/*
 * A Prince of Gluttons card whose play offers two effects to choose between: unleash three times,
 * or a mage suffers damage equal to the number of empty supply piles. Each option is wrapped in an
 * Effect and handed to ActivateSelectEffect, which runs the matching private response.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.AeonsEnd.Engine;
using Handelabra.AeonsEnd.Engine.Controller;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
	public class DigestCardController : PrinceOfGluttonsNemesisCardController
	{
		public DigestCardController(GameController gameController, NemesisCard nemesisCard)
			: base(gameController, nemesisCard)
		{
		}

		public override IEnumerator Play()
		{
			IEnumerator coroutine;

			// choose of the 2 options
			List<Effect> effects = new List<Effect>();

			// Unleash 3 times
			Effect effect = new Effect(GameController, "Unleash 3 times", UnleashResponse);
			effects.Add(effect);

			// deal damage to a mage
			int damageToDeal = GameController.GetSupplyPiles((l) => l.NumberOfCards == 0).Count();
			// This count only fills the option label when the choice is built. DealDamageResponse
			// counts the empty piles again when it runs.
			Effect dealDamageEffect = new Effect(GameController, string.Format("Suffer {0} damage",damageToDeal), DealDamageResponse);
			effects.Add(dealDamageEffect);

			coroutine = GameController.ActivateSelectEffect(this, effects);
			GameController.ExhaustCoroutine(coroutine);
			yield return GameController.StartCoroutine(coroutine);
		}

		/// <summary>
		/// Three separate Unleash actions run in sequence, and each one is yielded before the next
		/// begins.
		/// </summary>
		private IEnumerator UnleashResponse()
		{
			for(int i = 0; i < 3; i++)
			{
				IEnumerator coroutine = GameController.DoAction(GameController.Unleash(this), true, true);
				GameController.ExhaustCoroutine(coroutine);
				yield return GameController.StartCoroutine(coroutine);
			}
		}

		/// <summary>
		/// The damage equals the number of empty piles at resolution time, and any mage may be
		/// chosen as the target. With 2 empty piles the chosen mage takes 2; with none, no target
		/// is selected and nothing happens.
		/// </summary>
		private IEnumerator DealDamageResponse()
		{
			int numberOfEmptyPiles = GameController.GetSupplyPiles((l) => l.NumberOfCards == 0).Count();
			if(numberOfEmptyPiles > 0)
			{
				IEnumerator coroutine = GameController.SelectTargetAndDealDamage(this, this, numberOfEmptyPiles, (dt) => dt.IsMage, SelectTargetReason.PlayerToSufferDamage);
				GameController.ExhaustCoroutine(coroutine);
				yield return GameController.StartCoroutine(coroutine);
			}
		}
	}
}
