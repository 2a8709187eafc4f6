/*
 * A Prince of Gluttons card whose persistent effect deals 3 damage to Gravehold, then devours 1
 * from the most expensive gem pile, then runs the shared base persistent effect. When several gem
 * piles share the top cost, the player picks which one is devoured. For example, gem piles costing
 * 6, 6 and 4 give two tied piles and a selection.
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
	public class GodfeedersCardController : PrinceOfGluttonsNemesisCardController
	{
		public GodfeedersCardController(GameController gameController, NemesisCard nemesisCard)
			: base(gameController, nemesisCard)
		{
		}

		public override IEnumerator PersistentEffect()
		{
			IEnumerator coroutine;

			// Deal 3 damage
			coroutine = GameController.DealDamage(this, this, 3, GraveholdController);
			GameController.ExhaustCoroutine(coroutine);
			yield return GameController.StartCoroutine(coroutine);

			// Find the most expensive gem
			IEnumerable<LocationController> mostExpensiveGems = GameController.GetMostOrLeastExpensiveSupplyPiles(
				(l) => l.TopCard.ToPlayerCard().IsGem && l != PrinceOfGluttons.DevouredPile,
				true, 1);

			// if there's a tie, select one
			LocationController mostExpensiveGem = null;
			// A selection is shown only when more than one pile ties for the highest cost. With
			// one pile or none, no choice is offered.
			if(mostExpensiveGems.Count() > 1)
			{
				List<SelectCardActivation> storedResults = new List<SelectCardActivation>();
				IEnumerable<CardController> cards = mostExpensiveGems.Select((l) => l.TopCard);
				coroutine = GameController.ActivateSelectCard(this, storedResults, cards, SelectCardReason.NemesisUnique, null, false, 1);
				GameController.ExhaustCoroutine(coroutine);
				yield return GameController.StartCoroutine(coroutine);
				CardController selectedGem = GetSelectedCard(storedResults, 0);
				// The chosen top card is matched back to its pile with First.
				mostExpensiveGem = mostExpensiveGems.Where((l) => l.TopCard == selectedGem).First();
			}
			else
			{
				// FirstOrDefault returns null when no gem pile qualified, and the null check below
				// then skips the devour.
				mostExpensiveGem = mostExpensiveGems.FirstOrDefault();
			}

			// Devour from it
			if (mostExpensiveGem != null)
			{
				// Exactly 1 is devoured from the chosen pile, regardless of its cost.
				coroutine = PrinceOfGluttons.PrinceOfGluttonsDevour(1, mostExpensiveGem);
				GameController.ExhaustCoroutine(coroutine);
				yield return GameController.StartCoroutine(coroutine);
			}

			// Play the rest of the persistent effect
			coroutine = base.PersistentEffect();
			// The base persistent effect runs after the devour, whether or not a devour happened.
			GameController.ExhaustCoroutine(coroutine);
			yield return GameController.StartCoroutine(coroutine);
		}
	}
}
