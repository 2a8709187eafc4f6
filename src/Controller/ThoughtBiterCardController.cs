/*
 * Gives a nemesis minion a persistent effect in which players choose between a mage suffering 2
 * damage and the Prince of Gluttons devouring from a relic supply pile. The base persistent effect
 * runs afterward. The devour option's availability check is true only if some supply pile shows a
 * player-card relic. DevourResponse takes the relic piles that GetMostOrLeastExpensiveSupplyPiles
 * returns with the flag false, leaving out the Devoured Pile. Several tied piles lead to a card
 * pick, one is used directly, and none means no devour.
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
	public class ThoughtBiterCardController : PrinceOfGluttonsNemesisCardController
	{
		public ThoughtBiterCardController(GameController gameController, NemesisCard nemesisCard) : base(gameController, nemesisCard)
		{

		}

		public override IEnumerator PersistentEffect()
		{
			List<Effect> effects = new List<Effect>();

			Effect damageEffect = new Effect(this.GameController, $"Suffer 2 damage", (() => this.GameController.SelectTargetAndDealDamage(this, this, 2, targetCriteria: (DamageTargetController dt) => dt.IsMage)), null);
			effects.Add(damageEffect);


			Effect devourEffect = new Effect(this.GameController, $"Devour 2 relics", (() => DevourResponse()), (() => this.GameController.GetSupplyPiles((LocationController l) => l.TopCard != null && l.TopCard.IsPlayerCard && l.TopCard.ToPlayerCard().IsRelic).Any()));
			effects.Add(devourEffect);

			var routine = this.GameController.ActivateSelectEffect(this, effects);
			this.GameController.ExhaustCoroutine(routine);
			yield return this.GameController.StartCoroutine(routine);

			// The base effect runs only after whichever option was chosen has finished.
			routine = base.PersistentEffect();
			this.GameController.ExhaustCoroutine(routine);
			yield return this.GameController.StartCoroutine(routine);
		}

		private IEnumerator DevourResponse()
		{
			var leastExpensiveRelics = this.GameController.GetMostOrLeastExpensiveSupplyPiles((LocationController l) => l.TopCard.ToPlayerCard().IsRelic && l != PrinceOfGluttons.DevouredPile, false);

			LocationController toDevour;
			if (leastExpensiveRelics.Count() > 1)
			{
				var cards = leastExpensiveRelics.Select((LocationController l) => l.TopCard);
				var storedResults = new List<SelectCardActivation>();
				var decisionRoutine = this.GameController.ActivateSelectCard(this, storedResults, cards, SelectCardReason.NemesisUnique, null, false, 2);
				this.GameController.ExhaustCoroutine(decisionRoutine);
				yield return this.GameController.StartCoroutine(decisionRoutine);

				var selected = GetSelectedCard(storedResults);
				// Maps the chosen top card back to its pile; the offered cards are exactly these
				// piles' top cards.
				toDevour = leastExpensiveRelics.Where((LocationController l) => l.TopCard == selected).First();
			}
			else
			{
				toDevour = leastExpensiveRelics.FirstOrDefault();
			}

			if (toDevour != null)
			{
				// Passes 2, matching the two relics named in the option's label.
				var routine = PrinceOfGluttons.PrinceOfGluttonsDevour(2, toDevour);
				this.GameController.ExhaustCoroutine(routine);
				yield return this.GameController.StartCoroutine(routine);
			}
		} 
	}
}
