/*
 * Plays a gem with a choice between gaining 1 aether at the cost of 1 durability, and doing
 * nothing so durability stays. Play offers both choices through ActivateSelectEffect. Each choice
 * is backed by one of the two response coroutines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
	public class GlassCoreCardController : GemPlayerCardController
	{
		public GlassCoreCardController(GameController gameController, PlayerCard playerCard) : base(gameController, playerCard)
		{
		}

		public override IEnumerator Play()
		{
			List<Effect> effects = new List<Effect>();
			effects.Add(new Effect(this.GameController, "Gain 1 {Aether}", this.GainAetherResponse, null));
			effects.Add(new Effect(this.GameController, "Preserve durability", this.DoNothingResponse, null));
			IEnumerator activate = this.GameController.ActivateSelectEffect(this, effects, null, null, null);
			this.GameController.ExhaustCoroutine(activate);
			yield return this.GameController.StartCoroutine(activate);
			yield break;
		}

		/// <summary>
		/// The aether is granted first. Durability drops only after that gain has finished, so the
		/// drop is the cost of picking this choice.
		/// </summary>
		protected IEnumerator GainAetherResponse()
		{
			GameAction gainAether = this.GameController.GainAether(this, this.OwnerMageController, 1, null);
			IEnumerator gain = this.GameController.DoAction(gainAether, true, true);
			this.GameController.ExhaustCoroutine(gain);
			yield return this.GameController.StartCoroutine(gain);
			GameAction reduce = this.GameController.ReduceDurability(this, this, 1);
			gain = this.GameController.DoAction(reduce, true, true);
			this.GameController.ExhaustCoroutine(gain);
			yield return this.GameController.StartCoroutine(gain);
			yield break;
		}

		/// <summary>
		/// Yields a single null and ends, so the preserve choice still has a coroutine to run but
		/// changes no game state.
		/// </summary>
		protected IEnumerator DoNothingResponse()
		{
			yield return null;
			yield break;
		}
	}
}
