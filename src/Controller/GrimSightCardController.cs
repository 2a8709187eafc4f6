/*
 * A corruption that deals 2 damage to Gravehold, then reveals the top card of its mage's deck. The
 * mage may destroy the revealed card, and any revealed card still sitting in a reveal area is
 * moved back to the deck. The reveal results gathered in storedReveal connect these steps.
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
	public class GrimSightCardController : CorruptionCardController
	{
		public GrimSightCardController(GameController gameController, NemesisCard nemesisCard)
		: base(gameController, nemesisCard)
		{
		}

		public override IEnumerator ResolveCorruption()
		{
			// Deal 2 damage
			IEnumerator coroutine = GameController.DealDamage(this, this, 2, GraveholdController);
			GameController.ExhaustCoroutine(coroutine);
			yield return GameController.StartCoroutine(coroutine);

			// Reveal the top card of the deck
			List<RevealCardsAction> storedReveal = new List<RevealCardsAction>();
			// One card is revealed from the mage's own deck, and the resulting reveal actions are
			// collected into storedReveal.
			coroutine = GameController.RevealTopCardsOfLocation(this, this.MageController.Deck, 1, storedReveal, true, true);
			GameController.ExhaustCoroutine(coroutine);
			yield return GameController.StartCoroutine(coroutine);

			// When no reveal action was stored, the destroy and return steps are both skipped.
			if (storedReveal.Any())
			{
				// The mage may destroy it
				List<CardController> destroyable = storedReveal.Select((r) => r.CardsBeingRevealed.FirstOrDefault()).ToList();
				// The reveal action, not this card, is passed as the source of the destroy.
				// Candidates are the first revealed card of each stored reveal.
				coroutine = GameController.SelectAndDestroyCards(storedReveal.First(), this.MageController.ToEnumerable(), destroyable, null, 1, true);
				GameController.ExhaustCoroutine(coroutine);
				yield return GameController.StartCoroutine(coroutine);

				// Return what is left to the deck
				List<CardController> leftInReveal = destroyable.Where(
					(c) => c.OwnerLocationController != null && c.OwnerLocationController.IsRevealArea).ToList();
				if (leftInReveal.Any())
				{
					// The remaining cards are returned in one bulk move with ReturnOrReplaceCard
					// as the reason.
					coroutine = GameController.DoAction(GameController.BulkMoveCards(this, leftInReveal, this.MageController.Deck, MoveCardReason.ReturnOrReplaceCard, true), true, true);
					GameController.ExhaustCoroutine(coroutine);
					yield return GameController.StartCoroutine(coroutine);
				}
			}
		}
	}
}
