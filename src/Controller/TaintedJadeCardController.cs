/*
 * Gem card that offers a choice when played: gain 2 aether and suffer 1 damage, or spend 2 aether
 * to destroy the card. Play builds both options as Effect objects and lets the player pick one
 * through ActivateSelectEffect. A trigger that stays active while the card is out of play reacts
 * after the card is destroyed by another source and deals 1 damage to the turn taker responsible.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
	public class TaintedJadeCardController : GemPlayerCardController
	{
		public TaintedJadeCardController(GameController gameController, PlayerCard playerCard)
			: base(gameController, playerCard)
		{

		}

        public override void AddOutOfPlayTriggers()
        {
            base.AddOutOfPlayTriggers();

            // Registered as an out-of-play trigger so it still fires once the card has left play.
            // The source check skips the card's own paid destroy, which names this card as its
            // source.
            this.AddTrigger((DestroyCardAction dc) => dc.CardBeingDestroyed == this && dc.SourceController != this, this.DestroyDamageResponse, TriggerTiming.After, isOutOfPlayTrigger: true);
        }

        private IEnumerator DestroyDamageResponse(DestroyCardAction dc)
        {
            // Falls back to the card's mage when the destroy action names no responsible turn
            // taker.
            TurnTakerController damageSource = this.MageController;
            //Damage attributed to the mage that destroyed this
            if (dc.ResponsibleTurnTaker != null)
            {
                damageSource = dc.ResponsibleTurnTaker;
            }

            //Attributes Destroy Damages to the source of the Destroy Card action
            IEnumerator coroutine = this.GameController.DealDamage(this, this, 1, damageSource, null, null, null);
            this.GameController.ExhaustCoroutine(coroutine);
            yield return this.GameController.StartCoroutine(coroutine);
        }

        public override IEnumerator Play()
		{
			Effect gainEffect = new Effect(this.GameController, "Gain 2 {Aether}. Suffer 1 damage", this.GainAetherResponse);
			// The predicate ties the destroy option to the owner holding at least 2 unrestricted
			// aether; with only 1, the condition is not met.
			Effect destroyEffect = new Effect(this.GameController, "Spend 2 {Aether} to destroy this", this.DestroyResponse, (() => this.OwnerMageController.AetherUnrestricted >= 2));

			IEnumerator coroutine = this.GameController.ActivateSelectEffect(this, new Effect[] { gainEffect, destroyEffect });
			this.GameController.ExhaustCoroutine(coroutine);
			yield return this.GameController.StartCoroutine(coroutine);
		}

		private IEnumerator GainAetherResponse()
		{
			GameAction gainAction = this.GameController.GainAether(this, this.OwnerMageController, 2);
			IEnumerator gainRoutine = this.GameController.DoAction(gainAction);
			this.GameController.ExhaustCoroutine(gainRoutine);
			yield return this.GameController.StartCoroutine(gainRoutine);

            gainRoutine = this.GameController.DealDamage(this, this, 1, OwnerMageController);
			this.GameController.ExhaustCoroutine(gainRoutine);
			yield return this.GameController.StartCoroutine(gainRoutine);
		}

		private IEnumerator DestroyResponse()
		{
			// Payment runs before destruction, and the destroy names this card as its source,
			// which keeps the out-of-play damage trigger from firing.
			GameAction spendAction = this.GameController.SpendAether(this, this.OwnerMageController, 2, new List<AetherType>() { AetherType.CardEffect });
			IEnumerator spendRoutine = this.GameController.DoAction(spendAction);
			this.GameController.ExhaustCoroutine(spendRoutine);
			yield return this.GameController.StartCoroutine(spendRoutine);

			GameAction destroyAction = this.GameController.DestroyCard(this, this, this.MageController);
			spendRoutine = this.GameController.DoAction(destroyAction);
			this.GameController.ExhaustCoroutine(spendRoutine);
			yield return this.GameController.StartCoroutine(spendRoutine);
		}
	}
}
