/*
 * A Prince of Gluttons card whose persistent effect runs three steps before handing off to the
 * shared base effect. First a supply pile of the player's choice is devoured from, sized by this
 * card's current life. Then the card deals 2 damage to itself, and finally base.PersistentEffect
 * runs.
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
	public class CerephageCardController : PrinceOfGluttonsNemesisCardController
	{
		public CerephageCardController(GameController gameController, NemesisCard nemesisCard)
			: base(gameController, nemesisCard)
		{
		}

		public override IEnumerator PersistentEffect()
		{
			IEnumerator coroutine;

			// devour from a pile of your choice
			List<SelectCardActivation> storedResults = new List<SelectCardActivation>();
			// The null check drops empty piles before IsPlayerCard is read, and the devoured pile
			// itself is excluded. Only piles topped by a player card remain.
			IEnumerable<LocationController> viableSupplies = GameController.GetSupplyPiles((l) => l.TopCard != null && l.TopCard.IsPlayerCard && l != PrinceOfGluttons.DevouredPile);
			IEnumerable<CardController> viableSupplyCards = viableSupplies.Select((l) => l.TopCard);
			coroutine = GameController.ActivateSelectCard(this, storedResults, viableSupplyCards, SelectCardReason.NemesisUnique, null, false, this.Life);
			GameController.ExhaustCoroutine(coroutine);
			yield return GameController.StartCoroutine(coroutine);
			CardController selectedSupply = GetSelectedCard(storedResults, 0);
			// The selected card is mapped back to its pile by matching top cards. With no
			// selection or no match, FirstOrDefault returns null and the devour is skipped.
			LocationController chosenSupply = viableSupplies.Where((l) => l.TopCard == selectedSupply).FirstOrDefault();
			if(chosenSupply != null)
			{
				// The devour amount is this card's life at this moment; for example, a Life of 5
				// passes 5.
				coroutine = PrinceOfGluttons.PrinceOfGluttonsDevour(this.Life.Value, chosenSupply);
				GameController.ExhaustCoroutine(coroutine);
				yield return GameController.StartCoroutine(coroutine);
			}

			// Deal 2 damage to itself
			coroutine = GameController.DealDamage(this, this, 2, this);
			// The self-damage comes after the devour, so the devour uses the life from before this
			// hit. With 5 life, 5 is devoured and life then falls to 3.
			GameController.ExhaustCoroutine(coroutine);
			yield return GameController.StartCoroutine(coroutine);

			// Play the rest of the persistent effect
			coroutine = base.PersistentEffect();
			GameController.ExhaustCoroutine(coroutine);
			yield return GameController.StartCoroutine(coroutine);
		}
	}
}
