/*
 * A Prince of Gluttons card whose persistent effect damages a lowest-life mage by the number of
 * empty supply piles, then runs the shared base persistent effect.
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
	public class MemoryEaterCardController : PrinceOfGluttonsNemesisCardController
	{
		public MemoryEaterCardController(GameController gameController, NemesisCard nemesisCard)
			: base(gameController, nemesisCard)
		{
		}

		public override IEnumerator PersistentEffect()
		{
			IEnumerator coroutine;

			// Deal damage to a mage equal to empty piles
			int damage = GameController.GetSupplyPiles((l) => l.NumberOfCards == 0).Count();
			// With no empty piles the damage step is skipped entirely, but the base effect below
			// still runs.
			if (damage > 0)
			{
				// Find the mage with the lowest life
				IEnumerable<MageController> lowestMages = GameController.GetMageWithMostOrLeast(TurnTakerWithMostReason.CurrentLife, false);

				// Targets are limited to the lowest-life mages. With 3 empty piles and mages at 4,
				// 4 and 7 life, one of the two at 4 takes 3 damage.
				coroutine = GameController.SelectTargetAndDealDamage(this, this, damage,
					(dt) => lowestMages.Contains(dt), SelectTargetReason.PlayerToSufferDamage);
				GameController.ExhaustCoroutine(coroutine);
				yield return GameController.StartCoroutine(coroutine);
			}

			// play the rest of the persistent effect
			coroutine = base.PersistentEffect();
			GameController.ExhaustCoroutine(coroutine);
			yield return GameController.StartCoroutine(coroutine);
		}
	}
}
