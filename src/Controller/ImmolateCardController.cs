/*
 * Defines a spell that, once tied to an owner's breach, gives that owner 1 charge each time they
 * take damage. AddTriggers registers a check on damage actions. GainChargeResponse then grants the
 * charge.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
	public class ImmolateCardController : SpellPlayerCardController
	{
		public ImmolateCardController(GameController gameController, PlayerCard playerCard) : base(gameController, playerCard)
		{
		}

		public override void AddTriggers()
		{
			// Fires after the damage resolves, and only for non-zero damage to the mage owning
			// this spell's breach. While the breach owner is null, nothing fires.
			AddTrigger<DealDamageAction>((DealDamageAction dd) => this.OwnerBreachController != null && dd.DamageTarget == this.OwnerBreachController.OwnerMageController && dd.Amount > 0, this.GainChargeResponse, TriggerTiming.After, TriggerPriority.Standard, false);
		}

		public IEnumerator GainChargeResponse(DealDamageAction dd)
		{
			// The trigger's filter guarantees the damage target is the owning mage, so this cast
			// matches that check.
			MageController mageController = dd.DamageTarget as MageController;
			GameAction adjustCharges = this.GameController.AdjustCharges(this, mageController, 1, false);
			IEnumerator adjust = this.GameController.DoAction(adjustCharges, true, true);
			this.GameController.ExhaustCoroutine(adjust);
			yield return this.GameController.StartCoroutine(adjust);
			yield break;
		}
	}
}
