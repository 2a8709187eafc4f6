/*
 * Gem card whose play makes its owning mage gain 1 aether of the Spell aether type, by building
 * the gain action and then running it as a coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
	public class SearingRubyCardController : GemPlayerCardController
	{
		public SearingRubyCardController(GameController gameController, PlayerCard playerCard)
			: base(gameController, playerCard)
		{

		}

		public override IEnumerator Play()
		{
			GameAction action = this.GameController.GainAether(this, this.OwnerMageController, 1, AetherType.Spell);
			IEnumerator coroutine = this.GameController.DoAction(action);
			this.GameController.ExhaustCoroutine(coroutine);
			yield return this.GameController.StartCoroutine(coroutine);
		}
	}
}
