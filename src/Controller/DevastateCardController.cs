/*
 * When played, this nemesis card deals a fixed 5 damage to Gravehold, passing the card itself as
 * both of the first two arguments. It then yields until that damage routine has run.
 */
using System.Collections;
using System.Collections.Generic;

using Handelabra.AeonsEnd.Engine;
using Handelabra.AeonsEnd.Engine.Controller;
using Handelabra.AeonsEnd.Engine.Model;


namespace Handelabra.AeonsEnd.Engine.Controller
{
	public class DevastateCardController : NemesisCardController
	{
		public DevastateCardController(GameController gameController, NemesisCard nemesisCard) : base(gameController, nemesisCard)
		{

		}

		public override IEnumerator Play()
		{
			var routine = this.GameController.DealDamage(this, this,5, GraveholdController);
			this.GameController.ExhaustCoroutine(routine);
			yield return this.GameController.StartCoroutine(routine);
		}
    }
}
