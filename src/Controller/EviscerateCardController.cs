/*
 * When played, deals 2 damage to one mage chosen through SelectTargetAndDealDamage. The choice is
 * limited to the mages that GetMageWithMostOrLeast returns for current life with the flag set to
 * false.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Handelabra.AeonsEnd.Engine;
using Handelabra.AeonsEnd.Engine.Controller;
using Handelabra.AeonsEnd.Engine.Model;


namespace Handelabra.AeonsEnd.Engine.Controller
{
	public class EviscerateCardController : NemesisCardController
	{
		public EviscerateCardController(GameController gameController, NemesisCard nemesisCard) : base(gameController, nemesisCard)
		{
		}

        public override IEnumerator Play()
        {
            // The candidate set is fetched once here and captured by the lambda below. That lambda
            // admits a target only when it equals one of these mage controllers.
            var viableMages = this.GameController.GetMageWithMostOrLeast(TurnTakerWithMostReason.CurrentLife, false);

            var routine = this.GameController.SelectTargetAndDealDamage(this, this.NemesisController, 2, targetCriteria: (DamageTargetController t) => viableMages.Any((MageController m) => m == t));
            this.GameController.ExhaustCoroutine(routine);
            yield return this.GameController.StartCoroutine(routine);
        }
    }
}
