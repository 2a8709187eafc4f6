/*
 * Implements a gem card whose play lets one ally of the owner be selected. If one is selected,
 * that mage draws one card and then discards one card from hand. The selection is passed back
 * through a list that the later steps read.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.AeonsEnd.Engine.Model;
using Handelabra.AeonsEnd.Engine.Controller;

namespace Handelabra.AeonsEnd.Engine.Controller
{
	public class AmethystShardCardController : GemPlayerCardController
	{
		public AmethystShardCardController(GameController gameController, PlayerCard playerCard) : base(gameController, playerCard)
		{
		}

		public override IEnumerator Play()
		{
			// "A player may draw a card. If they do, they discard a card."
			var storedResults = new List<SelectTurnTakerActivation>();
			IEnumerator coroutine = GameController.ActivateSelectTurnTaker(this, storedResults, OwnerMageController.AllyMageControllers, SelectTurnTakerReason.DrawCards, DecisionMakers, true, 1);
			GameController.ExhaustCoroutine(coroutine);
			yield return GameController.StartCoroutine(coroutine);

			// The draw and the discard are both skipped when no ally was selected, so a discard
			// only ever follows a draw.
			if(DidSelectTurnTaker(storedResults))
			{
				MageController mage = GetSelectedTurnTaker(storedResults).ToMage();
				coroutine = GameController.DrawCards(this, mage, 1, null);
				GameController.ExhaustCoroutine(coroutine);
				yield return GameController.StartCoroutine(coroutine);

				coroutine = GameController.ActivateDiscardCardsFromHand(this, mage, 1, null, false);
				GameController.ExhaustCoroutine(coroutine);
				yield return GameController.StartCoroutine(coroutine);
			}
		}
	}
}
