/*
 * Gives a nemesis minion a persistent effect that deals Gravehold damage equal to the nemesis's
 * token count, then runs the base persistent effect.
 */
using System.Collections;
using System.Collections.Generic;

using Handelabra.AeonsEnd.Engine;
using Handelabra.AeonsEnd.Engine.Controller;
using Handelabra.AeonsEnd.Engine.Model;


namespace Handelabra.AeonsEnd.Engine.Controller
{
	public class ProvokerCardController : NemesisCardController
	{
		public ProvokerCardController(GameController gameController, NemesisCard nemesisCard) : base(gameController, nemesisCard)
		{

		}

		public override IEnumerator PersistentEffect()
		{
			// With zero or fewer tokens, no damage call is made, but the base effect below still
			// runs. For example, 3 tokens deal 3 damage.
			if(this.NemesisController.Tokens > 0)
            {
				var routine = this.GameController.DealDamage(this, this, this.NemesisController.Tokens, GraveholdController);
				this.GameController.ExhaustCoroutine(routine);
				yield return this.GameController.StartCoroutine(routine);

			}

			var routine2 = base.PersistentEffect();
			this.GameController.ExhaustCoroutine(routine2);
			yield return this.GameController.StartCoroutine(routine2);

		}

	}
}
