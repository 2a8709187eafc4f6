/*
 * Gem card that, on play, has the player pick an ally mage with cards in hand to suffer 1 damage
 * from this card, then has that mage destroy a card from their hand. If no such ally exists,
 * playing it does nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
	public class TourmalineShardCardController : GemPlayerCardController
	{
		public TourmalineShardCardController(GameController gameController, PlayerCard playerCard)
			: base(gameController, playerCard)
		{

		}

		public override IEnumerator Play()
		{
			// This is a deferred LINQ query, so the Contains filter below re-checks the allies'
			// hands each time it is evaluated.
			var alliesWithCardsInHand = OwnerMageController.AllyMageControllers.Where((MageController a) => a.Hand.CardControllers.Any());
			if (alliesWithCardsInHand.Any())
			{
				List<SelectTargetActivation> storedResults = new List<SelectTargetActivation>();

				IEnumerator coroutine = this.GameController.SelectTargetAndDealDamage(this, this, 1, (DamageTargetController t) => alliesWithCardsInHand.Contains(t), SelectTargetReason.PlayerToSufferDamage, storedResultsSelectTarget: storedResults);
				this.GameController.ExhaustCoroutine(coroutine);
				yield return this.GameController.StartCoroutine(coroutine);

				// The hand destroy runs only if a mage was actually selected as the damage target.
				if (DidSelectMage(storedResults))
				{
					MageController selectedMage = GetSelectedMage(storedResults);

					// let player select and destroy 1 card
					coroutine = this.GameController.SelectAndDestroyCardsFromHand(this, selectedMage);
					this.GameController.ExhaustCoroutine(coroutine);
					yield return this.GameController.StartCoroutine(coroutine);
				}
			}
		}
	}
}
