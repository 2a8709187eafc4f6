/*
 * A corruption that makes its mage discard two non-corruption cards, deals 2 damage to that mage,
 * and then returns chosen non-nemesis turn order cards from the turn order discard into the turn
 * order deck. The turn order deck is shuffled afterward.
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
	public class NothingnessCardController : CorruptionCardController
	{
		public NothingnessCardController(GameController gameController, NemesisCard nemesisCard)
		: base(gameController, nemesisCard)
		{
		}

		public override IEnumerator ResolveCorruption()
		{
			// Discard 2 non corruption cards from hand
			IEnumerator coroutine = GameController.SelectAndDiscardCardsFromHand(this, this.MageController, null, 2, null, false,
				(cc) => !cc.IsNemesisCard || !cc.ToNemesisCard().IsCorruption, null);
			GameController.ExhaustCoroutine(coroutine);
			yield return GameController.StartCoroutine(coroutine);

			// Self damage
			coroutine = GameController.DealDamage(this, this, 2, this.MageController);
			GameController.ExhaustCoroutine(coroutine);
			yield return GameController.StartCoroutine(coroutine);

			// Shuffle a non nemesis turn order card from the discard into the turn order deck
			List<CardController> turnOrderCards = TurnOrderDiscard.CardControllers.Where(
				(cc) => cc.ToTurnOrderCard().TurnOrder != TurnOrder.Nemesis).ToList();
			// When the turn order discard holds no non-nemesis card, both the selection and the
			// shuffle are skipped.
			if (turnOrderCards.Any())
			{
				// Each selected card is moved into the turn order deck by its own MoveCard action,
				// using ShuffleCardsIntoLocation as the reason.
				coroutine = GameController.SelectCardsAndDoAction(this, turnOrderCards,
					(cc) => GameController.DoAction(GameController.MoveCard(this, cc, TurnOrderDeck, MoveCardReason.ShuffleCardsIntoLocation), true, true),
					SelectCardReason.ShuffleIntoDeck);
				GameController.ExhaustCoroutine(coroutine);
				yield return GameController.StartCoroutine(coroutine);

				// A single shuffle runs after all the selected moves have finished.
				coroutine = GameController.DoAction(GameController.ShuffleCards(this, TurnOrderDeck), true, true);
				GameController.ExhaustCoroutine(coroutine);
				yield return GameController.StartCoroutine(coroutine);
			}
		}
	}
}
