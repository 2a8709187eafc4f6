/*
 * When played, unleashes once. It unleashes twice more if exactly two nemesis turn order cards sit
 * in the turn order discard, for at most three unleashes.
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
	public class UnrelentingIreCardController : NemesisCardController
	{
		public UnrelentingIreCardController(GameController gameController, NemesisCard nemesisCard) : base(gameController, nemesisCard)
		{

		}

		public override IEnumerator Play()
		{
			var unleashAction = this.GameController.Unleash(this);
			var routine = this.GameController.DoAction(unleashAction);
			this.GameController.ExhaustCoroutine(routine);
			yield return this.GameController.StartCoroutine(routine);

			// The count is taken after the first unleash resolves and must equal 2 exactly. Any
			// other count, including zero, gives no extra unleashes.
			if(this.GameController.TurnOrderDiscard.TurnOrderCardControllers.Where((TurnOrderCardController toc) => toc.TurnOrder == TurnOrder.Nemesis).Count() == 2)
            {
				// The two extra unleashes run one after another, each yielded before the next is
				// built.
				unleashAction = this.GameController.Unleash(this);
				routine = this.GameController.DoAction(unleashAction);
				this.GameController.ExhaustCoroutine(routine);
				yield return this.GameController.StartCoroutine(routine);

				unleashAction = this.GameController.Unleash(this);
				routine = this.GameController.DoAction(unleashAction);
				this.GameController.ExhaustCoroutine(routine);
				yield return this.GameController.StartCoroutine(routine);

			}
		}
	}
}
