/*
 * A corruption that lets its mage gain a relic from the supply onto their deck. The mage then
 * suffers damage equal to half the gained relic's cost, rounded up. If no relic pile exists,
 * nothing happens at all.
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
	public class RecklessMightCardController : CorruptionCardController
	{
		public RecklessMightCardController(GameController gameController, NemesisCard nemesisCard)
		: base(gameController, nemesisCard)
		{
		}

		public override IEnumerator ResolveCorruption()
		{
			// Find the relic supplies
			List<CardController> relicSupplies = GameController.GetSupplyPiles(
				(l) => l.TopCard != null && l.TopCard.IsPlayerCard && l.TopCard.ToPlayerCard().IsRelic)
				.Select((l) => l.TopCard).ToList();

			// Without any pile topped by a player relic, neither the gain nor the damage takes
			// place.
			if (relicSupplies.Any())
			{
				// Gain a relic on top of the deck
				List<SupplyPileActivation> storedResults = new List<SupplyPileActivation>();
				// The gained card goes to the mage's Deck, and the gain result is recorded in
				// storedResults so its cost can be read afterward.
				IEnumerator coroutine = GameController.ActivateGainCards(this, (c) => relicSupplies.Contains(c), this.MageController, 1, this.MageController.Deck, storedResults, true, false, false, null, true);
				GameController.ExhaustCoroutine(coroutine);
				yield return GameController.StartCoroutine(coroutine);

				// Suffer damage equal to half its cost, rounded up
				IEnumerable<PlayerCardController> gainedCards = GetGainedCards(storedResults);
				// When no card was gained, for example because the selection ended without a pick,
				// no damage is dealt.
				if (gainedCards != null && gainedCards.Any())
				{
					// Dividing by 2.0 keeps the fraction so Ceiling rounds up. A cost of 5 gives
					// 2.5 and then 3, a cost of 4 gives 2, and a cost of 0 gives 0.
					int damage = (int)Math.Ceiling(gainedCards.First().Cost / 2.0);
					coroutine = GameController.DealDamage(this, this, damage, this.MageController);
					GameController.ExhaustCoroutine(coroutine);
					yield return GameController.StartCoroutine(coroutine);
				}
			}
		}
	}
}
