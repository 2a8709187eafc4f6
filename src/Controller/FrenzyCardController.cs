/*
 * When played, deals 3 damage to one mage chosen through SelectTargetAndDealDamage. The choice is
 * limited to the mages that GetMageWithMostOrLeast returns for opened breaches with the flag set
 * to true.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Handelabra.AeonsEnd.Engine;
using Handelabra.AeonsEnd.Engine.Controller;
using Handelabra.AeonsEnd.Engine.Model;


namespace Handelabra.AeonsEnd.Engine.Controller
{
	public class FrenzyCardController : NemesisCardController
	{
		public FrenzyCardController(GameController gameController, NemesisCard nemesisCard) : base(gameController, nemesisCard)
		{

		}

		public override IEnumerator Play()
		{
			var viableMages = this.GameController.GetMageWithMostOrLeast(TurnTakerWithMostReason.OpenedBreaches, true);

			// A target passes only if it is the same object as one of viableMages, so non-mage
			// targets and all other mages are excluded.
			var routine = this.GameController.SelectTargetAndDealDamage(this,this.NemesisController,3,targetCriteria: (DamageTargetController t) => viableMages.Any((MageController m)=>m == t));
			this.GameController.ExhaustCoroutine(routine);
			yield return this.GameController.StartCoroutine(routine);
		}
	}
}
