/*
 * When played, deals 3 damage to Gravehold, then 1 damage to a mage the players choose. The second
 * routine starts only after the first has been yielded.
 */
using System.Collections;
using System.Collections.Generic;

using Handelabra.AeonsEnd.Engine;
using Handelabra.AeonsEnd.Engine.Controller;
using Handelabra.AeonsEnd.Engine.Model;


namespace Handelabra.AeonsEnd.Engine.Controller
{
	public class RazeCardController : NemesisCardController
	{
		public RazeCardController(GameController gameController, NemesisCard nemesisCard) : base(gameController, nemesisCard)
		{

		}

        public override IEnumerator Play()
        {
            var routine = this.GameController.DealDamage(this, this, 3, GraveholdController);
            this.GameController.ExhaustCoroutine(routine);
            yield return this.GameController.StartCoroutine(routine);

            // The target filter admits any mage, unlike the cards here that narrow the choice to a
            // ranked subset.
            routine = this.GameController.SelectTargetAndDealDamage(this, this, 1, targetCriteria: (DamageTargetController t) => t.IsMage);
            this.GameController.ExhaustCoroutine(routine);
            yield return this.GameController.StartCoroutine(routine);
        }
    }
}
