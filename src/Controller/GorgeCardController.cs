/*
 * When played, the Prince of Gluttons devours from one Gem supply pile found by
 * GetMostOrLeastExpensiveSupplyPiles called with true and 2. It then deals 2 damage to a mage the
 * players choose. When several piles tie, players choose among their top cards; a single pile is
 * used directly. The devour is skipped when the lookup returns null, but the damage step still
 * runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Handelabra.AeonsEnd.Engine;
using Handelabra.AeonsEnd.Engine.Controller;
using Handelabra.AeonsEnd.Engine.Model;


namespace Handelabra.AeonsEnd.Engine.Controller
{
	public class GorgeCardController : PrinceOfGluttonsNemesisCardController
	{
		public GorgeCardController(GameController gameController, NemesisCard nemesisCard) : base(gameController, nemesisCard)
		{

		}

		public override IEnumerator Play()
		{
			//Nemesis devours the 2nd most expensive Gem.
			var secondExpensiveGems = this.GameController.GetMostOrLeastExpensiveSupplyPiles((LocationController l) => l.TopCard != null && l.TopCard.IsPlayerCard && l.TopCard.ToPlayerCard().IsGem && l != PrinceOfGluttons.DevouredPile, true, 2);
			// Candidate piles need a player-card Gem on top, and the Devoured Pile is filtered out
			// so the nemesis is not offered its own pile.
			if (secondExpensiveGems != null)
			{
				LocationController toDevour;
				if (secondExpensiveGems.Count() > 1)
				{
					var cards = secondExpensiveGems.Select((LocationController l) => l.TopCard);
					var storedResults = new List<SelectCardActivation>();
					var decisionRoutine = this.GameController.ActivateSelectCard(this, storedResults, cards, SelectCardReason.NemesisUnique, null, false, 2);
					this.GameController.ExhaustCoroutine(decisionRoutine);
					yield return this.GameController.StartCoroutine(decisionRoutine);

					var selected = GetSelectedCard(storedResults);
					// Maps the chosen top card back to the pile that showed it.
					toDevour = secondExpensiveGems.Where((LocationController l) => l.TopCard == selected).First();
				}
				else
				{
					// With a single pile, players are not asked to choose.
					toDevour = secondExpensiveGems.FirstOrDefault();
				}


				var routine = PrinceOfGluttons.PrinceOfGluttonsDevour(2, toDevour);
				this.GameController.ExhaustCoroutine(routine);
				yield return this.GameController.StartCoroutine(routine);
			}

			var damageRoutine = this.GameController.SelectTargetAndDealDamage(this,this, 2, targetCriteria: (DamageTargetController dtc) => dtc.IsMage);
			this.GameController.ExhaustCoroutine(damageRoutine);
			yield return this.GameController.StartCoroutine(damageRoutine);
		}
	}
}
