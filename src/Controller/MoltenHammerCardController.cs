/*
 * Plays a card that first gives its owner 1 charge, then offers to destroy a card. The candidates
 * are the cards in the owner's hand and the top discard card of every mage.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
	public class MoltenHammerCardController : PlayerCardController
	{
		public MoltenHammerCardController(GameController gameController, PlayerCard playerCard) : base(gameController, playerCard)
		{
		}

		public override IEnumerator Play()
		{
			GameAction adjustCharges = this.GameController.AdjustCharges(this, this.OwnerMageController, 1, false);
			IEnumerator adjust = this.GameController.DoAction(adjustCharges, true, true);
			this.GameController.ExhaustCoroutine(adjust);
			yield return this.GameController.StartCoroutine(adjust);
			// A mage with an empty discard pile gives a null top card, which is dropped here.
			IEnumerable<CardController> discardTopCards = from m in this.MageControllers
														  select m.Discard.TopCard into cc
														  where cc != null
														  select cc;
			// Union removes duplicates, so a card found both in hand and on a discard top is
			// listed once.
			IEnumerable<CardController> cardsToConsider = this.OwnerMageController.Hand.CardControllers.Union(discardTopCards);
			// Passes this.DecisionMakers as the deciders and a count argument of 1.
			adjust = this.GameController.ActivateDestroyCards(this, cardsToConsider, this.DecisionMakers, null, true, true, 1);
			this.GameController.ExhaustCoroutine(adjust);
			yield return this.GameController.StartCoroutine(adjust);
			yield break;
		}
	}
}
