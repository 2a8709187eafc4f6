/*
 * Plays a gem that lets its player choose one of two effects: the owning mage gains 1 aether, or a
 * chosen mage gains 1 life. Both choices go to ActivateSelectEffect, and the life choice is backed
 * by GainLifeResponse.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
	public class EmeraldShardCardController : GemPlayerCardController
	{
		public EmeraldShardCardController(GameController gameController, PlayerCard playerCard) : base(gameController, playerCard)
		{
		}

		public override IEnumerator Play()
		{
			List<Effect> effects = new List<Effect>();
			effects.Add(new Effect(this.GameController, "Gain 1 {Aether}", () => this.GameController.DoAction(this.GameController.GainAether(this, this.OwnerMageController, 1, null), true, true), null));
			// The condition lambda makes the life choice available only while at least one mage
			// reports CanGainLife. The aether choice passes null in that slot.
			effects.Add(new Effect(this.GameController, "Any player gains 1 life", this.GainLifeResponse, () => this.MageControllers.Any((MageController m) => m.CanGainLife)));
			IEnumerator activate = this.GameController.ActivateSelectEffect(this, effects, null, null, null);
			this.GameController.ExhaustCoroutine(activate);
			yield return this.GameController.StartCoroutine(activate);
			yield break;
		}

		/// <summary>
		/// Runs only when the life choice is picked. SelectMageToGainLife asks for the mage, so the
		/// recipient need not be the owner.
		/// </summary>
		protected IEnumerator GainLifeResponse()
		{
			IEnumerator gainLife = this.GameController.SelectMageToGainLife(this, 1, null);
			this.GameController.ExhaustCoroutine(gainLife);
			yield return this.GameController.StartCoroutine(gainLife);
			yield break;
		}
	}
}
