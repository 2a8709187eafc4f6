/*
 * Plays a gem that gives its owning mage two separate aether gains in a fixed order: 1 plain
 * aether, then 1 aether of type Vortex.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
	public class FlightCardController : GemPlayerCardController
	{
		public FlightCardController(GameController gameController, PlayerCard playerCard) : base(gameController, playerCard)
		{
		}

		public override IEnumerator Play()
		{
			// The null aether type sets the first gain apart from the Vortex-typed gain below.
			// Each gain is its own action, run to the end before the next is built.
			GameAction gainAether = this.GameController.GainAether(this, this.OwnerMageController, 1, null);
			IEnumerator gain = this.GameController.DoAction(gainAether, true, true);
			this.GameController.ExhaustCoroutine(gain);
			yield return this.GameController.StartCoroutine(gain);
			gainAether = this.GameController.GainAether(this, this.OwnerMageController, 1, AetherType.Vortex);
			gain = this.GameController.DoAction(gainAether, true, true);
			this.GameController.ExhaustCoroutine(gain);
			yield return this.GameController.StartCoroutine(gain);
			yield break;
		}
	}
}
