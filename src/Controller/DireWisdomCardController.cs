/*
 * A corruption whose resolution first lets its mage gain one spell from the supply, then puts
 * three corruptions into that mage's deck through the CrookedMask controller.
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
	public class DireWisdomCardController : CorruptionCardController
	{
		public DireWisdomCardController(GameController gameController, NemesisCard nemesisCard)
		: base(gameController, nemesisCard)
		{
		}

		public override IEnumerator ResolveCorruption()
		{
			// Gain a spell
			List<CardController> spellSupplies = GameController.GetSupplyPiles(
				(l) => l.TopCard != null && l.TopCard.IsPlayerCard && l.TopCard.ToPlayerCard().IsSpell)
				.Select((l) => l.TopCard).ToList();
			// The gain predicate accepts only cards that were on top of spell piles when
			// spellSupplies was built. Empty piles and piles topped by non-player cards are left
			// out by the filter above.
			IEnumerator coroutine = GameController.ActivateGainCards(this, (c) => spellSupplies.Contains(c), this.MageController, 1, null, null, true, false, false, null, true);
			GameController.ExhaustCoroutine(coroutine);
			yield return GameController.StartCoroutine(coroutine);

			// Gain 3 corruptions on top of the deck
			coroutine = CrookedMask.CrookedMaskGainCorruption(this.MageController.Deck, 3);
			GameController.ExhaustCoroutine(coroutine);
			yield return GameController.StartCoroutine(coroutine);
		}
	}
}
