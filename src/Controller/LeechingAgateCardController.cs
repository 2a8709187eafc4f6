/*
 * Defines a gem that gives 1 charge to the mage who gains it, through the engine's on-gain hook.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
	public class LeechingAgateCardController : GemPlayerCardController
	{
		/// <summary>
		/// Returning true signals the engine to call OnGainResponse when this card is gained.
		/// </summary>
		public override bool CallOnGainResponse
		{
			get
			{
				return true;
			}
		}

		public LeechingAgateCardController(GameController gameController, PlayerCard playerCard) : base(gameController, playerCard)
		{
		}

		public override IEnumerator OnGainResponse(GainCardAction gc)
		{
			// The charge goes to gc.MageGainingCard, the mage named in the gain action.
			GameAction adjustCharges = this.GameController.AdjustCharges(this, gc.MageGainingCard, 1, false);
			IEnumerator adjust = this.GameController.DoAction(adjustCharges, true, true);
			this.GameController.ExhaustCoroutine(adjust);
			yield return this.GameController.StartCoroutine(adjust);
			yield break;
		}
	}
}
