/*
 * A nemesis card that can't be damaged while the queen's husk track holds any target. Damage aimed
 * at it is cancelled before it resolves, and any damage-amount query for it answers zero. Its
 * persistent effect adds one husk, then runs the base persistent effect.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.AeonsEnd.Engine.Controller;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
	public class BroodwombCardController : CarapaceQueenNemesisCardController
	{
		public BroodwombCardController(GameController gameController, NemesisCard nemesisCard) : base(gameController, nemesisCard)
		{
			// Registers this card for SetDamageAmount asks, pairing with the AskForSetDamageAmount
			// override below.
			base.AddToAskList(AskType.SetDamageAmount);
		}

		public override void AddTriggers()
		{
			base.AddTrigger<DealDamageAction>((DealDamageAction dd) => dd.DamageTarget == this && CarapaceQueen.HuskTrack.Any<DamageTargetController>(), (DealDamageAction dd) => base.GameController.DoAction(base.GameController.CancelAction(this, dd), true, true), TriggerTiming.Before, TriggerPriority.Standard, false);
			base.AddTriggers();
		}

		public override IEnumerator PersistentEffect()
		{
			IEnumerator greenRoutine = CarapaceQueen.AddHusks(1);
			base.GameController.ExhaustCoroutine(greenRoutine);
			// The husk is added before the base effect runs, so that effect already sees it on the
			// track.
			yield return base.GameController.StartCoroutine(greenRoutine);
			greenRoutine = base.PersistentEffect();
			base.GameController.ExhaustCoroutine(greenRoutine);
			yield return base.GameController.StartCoroutine(greenRoutine);
			yield break;
		}

		public override int? AskForSetDamageAmount(int? damageAmount = null, SpellPlayerCardController spellToCast = null, DamageTargetController target = null)
		{
			// This uses the same condition as the cancel trigger; once the husk track is empty,
			// the base amount applies.
			if (target == this && CarapaceQueen.HuskTrack.Any<DamageTargetController>())
			{
				return 0;
			}
			return base.AskForSetDamageAmount(damageAmount, spellToCast, target);
		}
	}
}
