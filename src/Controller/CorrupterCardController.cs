/*
 * Defines a Crooked Mask minion. Its persistent effect deals 1 damage to Gravehold and then runs
 * the inherited persistent effect. It also registers a trigger that gives a corruption to the deck
 * of any mage who damages it. The trigger is added after the base triggers, so both sets stay
 * active.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.AeonsEnd.Engine;
using Handelabra.AeonsEnd.Engine.Model;
using Handelabra.AeonsEnd.Engine.Controller;
namespace Handelabra.AeonsEnd.Engine.Controller
{
		public class CorrupterCardController : CrookedMaskNemesisCardController
		{
				public CorrupterCardController (GameController gameController, NemesisCard nemesisCard)
						: base (gameController, nemesisCard)
				{
				}

				public override void AddTriggers ()
				{
						base.AddTriggers ();
						// The trigger fires after a successful damage action with a positive
						// amount, aimed at this card and coming from a mage source. Zero or failed
						// damage adds no corruption.
						AddTrigger<DealDamageAction> (dd => dd.DamageTarget == this && dd.Amount > 0 && dd.IsSuccessful && dd.DamageSource.IsMage, GainCorruptionResponse, TriggerTiming.After, TriggerPriority.Standard, false);
				}

				public override IEnumerator PersistentEffect ()
				{
						//"Crooked Mask deals 1 damage to Gravehold.",
						IEnumerator persistentCoroutine = GameController.DealDamage (this, this, 1, GraveholdController, null, null, null);
						GameController.ExhaustCoroutine.Invoke (persistentCoroutine);
						yield return GameController.StartCoroutine (persistentCoroutine);
						persistentCoroutine = base.PersistentEffect ();
						GameController.ExhaustCoroutine.Invoke (persistentCoroutine);
						yield return GameController.StartCoroutine(persistentCoroutine);
				}

				IEnumerator GainCorruptionResponse (DealDamageAction dd)
				{
						//"When a player damages Crooked Mask, that player gains a corruption in their deck.",
						MageController cause = dd.DamageSource as MageController;
						// The trigger condition required a mage source, so the cast is expected to
						// yield the damaging mage. One corruption goes into that mage's deck.
						IEnumerator playerCoroutine = CrookedMask.CrookedMaskGainCorruption (cause.Deck, 1);
						GameController.ExhaustCoroutine.Invoke (playerCoroutine);
						yield return GameController.StartCoroutine (playerCoroutine);
				}
		}
}
