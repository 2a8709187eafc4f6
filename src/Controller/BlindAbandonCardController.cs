/*
 * A corruption whose resolution deals 1 damage from this card to its own mage, then has that mage
 * choose a card from their hand to destroy. The two steps run in the order written, and the
 * destroy selection is built only after the damage coroutine has been yielded.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.AeonsEnd.Engine;
using Handelabra.AeonsEnd.Engine.Controller;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
	public class BlindAbandonCardController : CorruptionCardController
	{
		public BlindAbandonCardController(GameController gameController, NemesisCard nemesisCard)
		: base(gameController, nemesisCard)
		{
		}

		public override IEnumerator ResolveCorruption()
		{
			// Self damage
			IEnumerator coroutine = GameController.DealDamage(this, this, 1, this.MageController);
			GameController.ExhaustCoroutine(coroutine);
			yield return GameController.StartCoroutine(coroutine);
			
			// Select a non corruption card from hand and destroy it
			coroutine = GameController.SelectAndDestroyCards(
				this,
				MageController.ToEnumerable(),
				this.MageController.Hand.CardControllers.Where(
					cc => !cc.IsNemesisCard || cc.ToNemesisCard().IsCorruption == false),
				null,
				1,
				true
			);
			// The hand filter short-circuits. A card that is not a nemesis card qualifies without
			// ToNemesisCard being called, and a nemesis card qualifies only when it is not a
			// corruption, so this card and other corruptions in hand are never offered.
			GameController.ExhaustCoroutine(coroutine);
			yield return GameController.StartCoroutine(coroutine);
		}
	}
}
