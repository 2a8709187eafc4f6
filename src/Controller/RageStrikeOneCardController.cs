/*
 * Plays a strike nemesis card that deals Gravehold damage equal to the nemesis's token count, with
 * this card as the damage source.
 */
using System.Collections;
using Handelabra.AeonsEnd.Engine.Model;


namespace Handelabra.AeonsEnd.Engine.Controller
{
	/// <summary>
	/// Strike card. Gravehold suffers damage equal to the nemesis's fury.
	/// </summary>
	public class RageStrikeOneCardController : NemesisCardController
	{
		public RageStrikeOneCardController(GameController gameController, NemesisCard nemesisCard) : base(gameController, nemesisCard)
		{

		}

		public override IEnumerator Play()
		{
			var routine = this.GameController.DealDamage(this, this, this.NemesisController.Tokens, GraveholdController);
			// The damage runs to its end through ExhaustCoroutine before the result of
			// StartCoroutine is yielded to the caller.
			this.GameController.ExhaustCoroutine(routine);
			yield return this.GameController.StartCoroutine(routine);
		}
	}
}
