using System.Collections;
using Handelabra.AeonsEnd.Engine.Model;


namespace Handelabra.AeonsEnd.Engine.Controller
{
	/// <summary>
	/// Strike card. Gravehold suffers damage equal to twice the nemesis's fury.
	/// </summary>
	public class RageStrikeThreeCardController : NemesisCardController
	{
		public RageStrikeThreeCardController(GameController gameController, NemesisCard nemesisCard) : base(gameController, nemesisCard)
		{

		}

		public override IEnumerator Play()
		{
			var routine = this.GameController.DealDamage(this, this, 2 * this.NemesisController.Tokens, GraveholdController);
			this.GameController.ExhaustCoroutine(routine);
			yield return this.GameController.StartCoroutine(routine);
		}
	}
}
