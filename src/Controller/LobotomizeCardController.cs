/*
 * When played, offers players two effects through ActivateSelectEffect: a mage suffers 3 damage,
 * or the Prince of Gluttons devours from a spell supply pile. The devour option carries an
 * availability check that is true only if some supply pile has a player-card spell on top.
 * DevourResponse lets players pick one eligible pile's top card, maps it back to its pile and
 * devours there with argument 3. If no pile matches, nothing is devoured.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.AeonsEnd.Engine;
using Handelabra.AeonsEnd.Engine.Controller;
using Handelabra.AeonsEnd.Engine.Model;



namespace Handelabra.AeonsEnd.Engine.Controller
{
	public class LobotomizeCardController : PrinceOfGluttonsNemesisCardController
	{
		public LobotomizeCardController(GameController gameController, NemesisCard nemesisCard) : base(gameController, nemesisCard)
		{

		}

		public override IEnumerator Play()
		{
			List<Effect> effects = new List<Effect>();

			// Passes null where the devour option below passes its availability check.
			Effect damageEffect = new Effect(this.GameController, $"Suffer 3 damage", (() => this.GameController.SelectTargetAndDealDamage(this, this, 3, targetCriteria: (DamageTargetController dt) => dt.IsMage)), null);
			effects.Add(damageEffect);


			Effect devourEffect = new Effect(this.GameController, $"Devour 3 spells", (() => DevourResponse()), (() => this.GameController.GetSupplyPiles((LocationController l) => l.TopCard != null && l.TopCard.IsPlayerCard && l.TopCard.ToPlayerCard().IsSpell).Any()));
			effects.Add(devourEffect);

			var routine = this.GameController.ActivateSelectEffect(this, effects);
			this.GameController.ExhaustCoroutine(routine);
			yield return this.GameController.StartCoroutine(routine);
		}

		private IEnumerator DevourResponse()
		{
			var storedResults = new List<SelectCardActivation>();
			// Any spell pile but the Devoured Pile is eligible whatever its cost, so players always
			// pick among all of them.
			var supplies = this.GameController.GetSupplyPiles((LocationController l) => l.TopCard != null && l.TopCard.IsPlayerCard && l.TopCard.ToPlayerCard().IsSpell && l != PrinceOfGluttons.DevouredPile);
			var cards = supplies.Select((LocationController l) => l.TopCard);
			var decisionRoutine = this.GameController.ActivateSelectCard(this, storedResults, cards, SelectCardReason.NemesisUnique, null, false, 3);
			this.GameController.ExhaustCoroutine(decisionRoutine);
			yield return this.GameController.StartCoroutine(decisionRoutine);

			var selectedSpell = GetSelectedCard(storedResults);
			// FirstOrDefault gives null when the selection matched no pile, and the devour is then
			// skipped.
			var toDevour = supplies.Where((LocationController l) => l.TopCard == selectedSpell).FirstOrDefault();
			if (toDevour != null)
			{
				var routine = PrinceOfGluttons.PrinceOfGluttonsDevour(3, toDevour);
				this.GameController.ExhaustCoroutine(routine);
				yield return this.GameController.StartCoroutine(routine);
			}
		}
	}
}
