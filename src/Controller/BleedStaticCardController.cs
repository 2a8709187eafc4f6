/*
 * As its power effect, players pick one of the mages that GetMageWithMostOrLeast returns for
 * prepped spells (flag true). That mage takes two damage for each prepped spell it holds. The step
 * is skipped when none of those mages has a prepped spell.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Handelabra.AeonsEnd.Engine;
using Handelabra.AeonsEnd.Engine.Controller;
using Handelabra.AeonsEnd.Engine.Model;


namespace Handelabra.AeonsEnd.Engine.Controller
{
	public class BleedStaticCardController : NemesisCardController
	{
		public BleedStaticCardController(GameController gameController, NemesisCard nemesisCard) : base(gameController, nemesisCard)
		{

		}

		public override IEnumerator PowerEffect()
		{
			var viableMages = this.GameController.GetMageWithMostOrLeast(TurnTakerWithMostReason.PreppedSpells, true);

			if (viableMages.SelectMany((MageController m) => m.PreppedSpellPlayerCardControllers).Any())
			{
				var storedResults = new List<SelectTurnTakerActivation>();
				var routine = this.GameController.ActivateSelectTurnTaker(this, storedResults, viableMages, SelectTurnTakerReason.SufferDamage);
				this.GameController.ExhaustCoroutine(routine);
				yield return this.GameController.StartCoroutine(routine);

				var mage = GetSelectedTurnTaker(storedResults) as MageController;

				// A null here, from no choice or from a turn taker that is not a mage, skips the
				// damage.
				if (mage != null)
				{
					// For example, three prepped spells give 6 damage, while zero gives 0, which
					// the check below skips.
					var numDmg = mage.NumberOfPreppedSpells * 2;

					if(numDmg > 0)
					{
						routine = this.GameController.DealDamage(this, this, numDmg, mage);
						this.GameController.ExhaustCoroutine(routine);
						yield return this.GameController.StartCoroutine(routine);
					}
				}
			}

			yield break;
		}
	}
}
