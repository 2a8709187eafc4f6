/*
 * Mist's ability has the player choose one of AllyMageControllers, and that mage draws 4 cards; if
 * no one is chosen, nothing is drawn.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
	public class MistMageController : MageController
	{
		public MistMageController(GameController gameController, Mage mage) : base(gameController, mage)
		{
		}

		public override IEnumerator UseAbility()
		{
			var storedResults = new List<SelectTurnTakerActivation>();
			IEnumerator selectTurnTaker = GameController.ActivateSelectTurnTaker(this, storedResults, AllyMageControllers, SelectTurnTakerReason.DrawCards, this.ToEnumerable<MageController>(), false, 4);
			GameController.ExhaustCoroutine(selectTurnTaker);
			yield return GameController.StartCoroutine(selectTurnTaker);

			if (DidSelectTurnTaker(storedResults))
			{
				// The chosen turn taker is turned into its mage with ToMage() so DrawCards can
				// target that mage's cards.
				TurnTakerController selected = GetSelectedTurnTaker(storedResults);
				selectTurnTaker = GameController.DrawCards(this, selected.ToMage(), 4);
				GameController.ExhaustCoroutine(selectTurnTaker);
				yield return GameController.StartCoroutine(selectTurnTaker);
			}
			yield break;
		}
	}
}
