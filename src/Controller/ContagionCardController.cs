/*
 * A corruption that deals 1 damage to its mage and then lets that mage pick cost-0 cards from
 * their discard pile to return to hand. Each picked card is moved by its own MoveCard action.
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
	public class ContagionCardController : CorruptionCardController
	{
		public ContagionCardController(GameController gameController, NemesisCard nemesisCard)
		: base(gameController, nemesisCard)
		{
		}

		public override IEnumerator ResolveCorruption()
		{
			IEnumerator damageCoroutine;

			// Deal 1 damage to the mage
			damageCoroutine = GameController.DealDamage(this, this, 1, this.MageController);
			GameController.ExhaustCoroutine(damageCoroutine);
			yield return GameController.StartCoroutine(damageCoroutine);

			// the mage returns a 0 cost card from discard to hand
			damageCoroutine = GameController.SelectCardsAndDoAction(this, this.MageController.Discard.CardControllers.Where((cc) => cc.Cost == 0).ToList(),
				(c) => GameController.DoAction(GameController.MoveCard(this, c, this.MageController.Hand, MoveCardReason.MoveCardToHand), true, true),
				SelectCardReason.MoveCardToHand);
			// The candidate list is a ToList snapshot of the discard, taken after the damage step
			// and holding only cards whose Cost is 0. Each selected card is moved to the mage's
			// hand with MoveCardToHand as the reason.
			GameController.ExhaustCoroutine(damageCoroutine);
			yield return GameController.StartCoroutine(damageCoroutine);
		}
	}
}
