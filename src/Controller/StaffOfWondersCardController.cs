/*
 * Plays a card that focuses a breach the player picks, then lowers its own durability by 1. A
 * trigger registered in AddTriggers gives the owning mage 2 life just before this card is
 * destroyed by a ReduceDurabilityAction.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
	public class StaffOfWondersCardController : PlayerCardController
	{
		public StaffOfWondersCardController(GameController gameController, PlayerCard playerCard) : base(gameController, playerCard)
		{
		}

		public override void AddTriggers()
		{
			// Runs at Before timing, so the life is granted before this card's destruction
			// completes. Destruction from any other source action, or with no source action,
			// grants nothing.
			AddTrigger<DestroyCardAction>((DestroyCardAction dc) => dc.CardBeingDestroyed == this && dc.SourceGameAction != null && dc.SourceGameAction is ReduceDurabilityAction, (DestroyCardAction dc) => this.GameController.DoAction(this.GameController.GainLife(this, this.OwnerMageController, 2), true, true), TriggerTiming.Before, TriggerPriority.Standard, false);
		}

		public override IEnumerator Play()
		{
			List<SelectBreachActivation> storedResults = new List<SelectBreachActivation>();
			// The predicate accepts every breach. The result comes back through storedResults
			// rather than a return value.
			IEnumerator select = this.GameController.SelectAndFocusBreach(this, (BreachController bc) => true, storedResults, null);
			this.GameController.ExhaustCoroutine(select);
			yield return this.GameController.StartCoroutine(select);
			BreachController selectedBreach = this.GetSelectedBreach(storedResults);
			// A null result means no breach was chosen. An open breach is skipped, so only a
			// breach that is still closed gets the extra FocusBreach action.
			if (selectedBreach != null && !selectedBreach.IsOpen)
			{
				GameAction focus = this.GameController.FocusBreach(this, selectedBreach);
				select = this.GameController.DoAction(focus, true, true);
				this.GameController.ExhaustCoroutine(select);
				yield return this.GameController.StartCoroutine(select);
			}
			// The durability drop happens whether or not a breach was focused. If it destroys this
			// card as a ReduceDurabilityAction, the trigger above gives 2 life.
			GameAction reduce = this.GameController.ReduceDurability(this, this, 1);
			select = this.GameController.DoAction(reduce, true, true);
			this.GameController.ExhaustCoroutine(select);
			yield return this.GameController.StartCoroutine(select);
			yield break;
		}
	}
}
