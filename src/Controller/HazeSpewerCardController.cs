/*
 * Gives a nemesis minion a persistent effect with three steps in order. It damages Gravehold by
 * the minion's current life, deals 1 damage to the minion itself, then runs the base persistent
 * effect.
 */
using System.Collections;
using System.Collections.Generic;

using Handelabra.AeonsEnd.Engine;
using Handelabra.AeonsEnd.Engine.Controller;
using Handelabra.AeonsEnd.Engine.Model;


namespace Handelabra.AeonsEnd.Engine.Controller
{
	public class HazeSpewerCardController : NemesisCardController
	{
		public HazeSpewerCardController(GameController gameController, NemesisCard nemesisCard) : base(gameController, nemesisCard)
		{

		}

		public override IEnumerator PersistentEffect()
		{

			var routine = this.GameController.DealDamage(this, this, Life.Value, GraveholdController);
			this.GameController.ExhaustCoroutine(routine);
			yield return this.GameController.StartCoroutine(routine);

			// Self-damage comes after the Gravehold hit, so Gravehold takes the life from before
			// this point is lost. For example, a minion at 4 life deals 4 to Gravehold and then
			// drops to 3.
			routine = this.GameController.DealDamage(this, this, 1, this);
			this.GameController.ExhaustCoroutine(routine);
			yield return this.GameController.StartCoroutine(routine);

			routine = base.PersistentEffect();
			this.GameController.ExhaustCoroutine(routine);
			yield return this.GameController.StartCoroutine(routine);

		}
	}
}
