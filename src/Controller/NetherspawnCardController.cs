/*
 * A Wayward One nemesis card that shields WaywardOne from damage in two ways: a before-trigger
 * cancels any damage action aimed at it, and the set-damage ask answers 0 for it. Its persistent
 * effect runs three steps in order: pick and destroy a breach that is not already destroyed, deal
 * 4 damage from this card to Gravehold, then run the base persistent effect.
 */
using System.Linq.Expressions;
using System.Collections;
using System.Collections.Generic;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
	public class NetherspawnCardController : WaywardOneNemesisCardController
	{
		
		public NetherspawnCardController(GameController gameController, NemesisCard nemesisCard) : base(gameController, nemesisCard)
		{
			// Registers this card for the set-damage ask that AskForSetDamageAmount answers.
			AddToAskList(AskType.SetDamageAmount);
		}
		
		public override void AddTriggers()
		{
			// Cancels the whole action before it resolves, not just its amount.
			AddTrigger((DealDamageAction dd) => dd.DamageTarget == WaywardOne, dd => GameController.DoAction(GameController.CancelAction(this, dd)), TriggerTiming.Before);
			base.AddTriggers();
		}
		
		public override IEnumerator PersistentEffect()
		{
			IEnumerator coroutine = base.GameController.SelectAndDestroyBreach(this, (BreachController b) => !b.IsDestroyed);
			base.GameController.ExhaustCoroutine(coroutine);
			yield return base.GameController.StartCoroutine(coroutine);
			coroutine = base.GameController.DealDamage(this, this, 4, GraveholdController, null, null, null);
			base.GameController.ExhaustCoroutine(coroutine);
			yield return base.GameController.StartCoroutine(coroutine);
			coroutine = base.PersistentEffect();
			base.GameController.ExhaustCoroutine(coroutine);
			yield return base.GameController.StartCoroutine(coroutine);
		}
		
		public override int? AskForSetDamageAmount(int? damageAmount = null, SpellPlayerCardController spellToCast = null, DamageTargetController target = null)
		{
			// Zero only while this card is in play and only for WaywardOne; any other target falls
			// through to the base answer.
			if (IsInPlay && target == WaywardOne)
			{
				return 0;
			}
			return base.AskForSetDamageAmount(damageAmount, spellToCast, target);
		}
		
		public override int? Alignment { get { return 2; } }

    }
}
