/*
 * A Prince of Gluttons power card. A mage with at least 8 unrestricted aether may spend 8 to
 * discard it. Its power effect damages Gravehold by twice the number of empty supply piles.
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
	public class VileFeastCardController : PrinceOfGluttonsNemesisCardController
	{
		public VileFeastCardController(GameController gameController, NemesisCard nemesisCard)
			: base(gameController, nemesisCard)
		{
		}

		public override bool CanResolveToDiscardEffect(MageController mageResolvingEffect)
		{
			// The check reads only AetherUnrestricted; at exactly 8 the card can be discarded.
			return mageResolvingEffect.AetherUnrestricted >= 8;
		}

		public override IEnumerator ToDiscardEffect(MageController mageResolvingEffect)
		{
			// pay 8 aether
			IEnumerator coroutine = GameController.DoAction(GameController.SpendAether(
				this, mageResolvingEffect, 8, AetherType.DiscardPowerCard.ToEnumerable()), true, true);
			GameController.ExhaustCoroutine(coroutine);
			yield return GameController.StartCoroutine(coroutine);
		}

		public override IEnumerator PowerEffect()
		{
			// Empty piles are counted when the power resolves. With 3 empty piles Gravehold takes
			// 6 damage; with none, the damage amount is 0.
			int twiceEmptyPilesDamage = 2 * GameController.GetSupplyPiles((l) => l.IsEmpty).Count();
			IEnumerator damageCoroutine = GameController.DealDamage(this, this, twiceEmptyPilesDamage, GraveholdController);
			GameController.ExhaustCoroutine(damageCoroutine);
			yield return GameController.StartCoroutine(damageCoroutine);
		}
	}
}
