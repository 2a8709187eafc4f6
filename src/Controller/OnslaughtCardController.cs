/*
 * When played, unleashes three times in sequence. Players then discard cards from hand, with the
 * count set by the nemesis's token total.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.AeonsEnd.Engine;
using Handelabra.AeonsEnd.Engine.Controller;
using Handelabra.AeonsEnd.Engine.Model;


namespace Handelabra.AeonsEnd.Engine.Controller
{
	public class OnslaughtCardController : NemesisCardController
	{
		public OnslaughtCardController(GameController gameController, NemesisCard nemesisCard) : base(gameController, nemesisCard)
		{

		}

		public override IEnumerator Play()
		{
			for(int i = 0;i < 3;i++)
            {
				var unleashAction = this.GameController.Unleash(this);
				var routine = this.GameController.DoAction(unleashAction);
				this.GameController.ExhaustCoroutine(routine);
				yield return this.GameController.StartCoroutine(routine);
			}

			// Tokens is read only after all three unleashes have resolved, so any tokens they add
			// count. For example, 4 tokens give a discard count of 4, drawn from cards whose owner
			// location is a hand.
			var discardRoutine = this.GameController.SelectAndDiscardCards(this, (CardController cc) => cc.OwnerLocationController.IsHand, null, this.NemesisController.Tokens);
			this.GameController.ExhaustCoroutine(discardRoutine);
			yield return this.GameController.StartCoroutine(discardRoutine);

		}
	}
}
