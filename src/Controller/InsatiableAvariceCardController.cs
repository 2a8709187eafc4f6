/*
 * A corruption that deals 2 damage to its own mage and then lets that mage gain a card from the
 * cheapest gem pile, which goes straight into hand.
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
	public class InsatiableAvariceCardController : CorruptionCardController
	{
		public InsatiableAvariceCardController(GameController gameController, NemesisCard nemesisCard)
		: base(gameController, nemesisCard)
		{
		}

		public override IEnumerator ResolveCorruption()
		{
			// Self damage
			IEnumerator coroutine = GameController.DealDamage(this, this, 2, this.MageController);
			GameController.ExhaustCoroutine(coroutine);
			yield return GameController.StartCoroutine(coroutine);

			// Gain the cheapest gem into hand
			IEnumerable<LocationController> cheapestGems = GameController.GetMostOrLeastExpensiveSupplyPiles(
				(l) => l.TopCard != null && l.TopCard.IsPlayerCard && l.TopCard.ToPlayerCard().IsGem,
				false, 1);
			if (cheapestGems != null)
			{
				IEnumerable<CardController> viableCards = cheapestGems.Select((l) => l.TopCard);
				// The gain is limited to the top cards of the cheapest gem piles and lands in the
				// mage's Hand rather than the discard. When several piles share the lowest cost,
				// any of their top cards may be chosen.
				coroutine = GameController.ActivateGainCards(this, (c) => viableCards.Contains(c), this.MageController, 1, this.MageController.Hand, null, true, false, false, null, true);
				GameController.ExhaustCoroutine(coroutine);
				yield return GameController.StartCoroutine(coroutine);
			}
		}
	}
}
