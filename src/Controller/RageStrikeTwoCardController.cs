using System.Collections;
using Handelabra.AeonsEnd.Engine.Model;


namespace Handelabra.AeonsEnd.Engine.Controller
{
	/// <summary>
	/// Strike card. A chosen mage suffers damage equal to the nemesis's fury.
	/// </summary>
	public class RageStrikeTwoCardController : NemesisCardController
	{
		public RageStrikeTwoCardController(GameController gameController, NemesisCard nemesisCard) : base(gameController, nemesisCard)
		{

		}

		public override IEnumerator Play()
		{
			var routine = this.GameController.SelectTargetAndDealDamage(this, this, this.NemesisController.Tokens, targetCriteria: (DamageTargetController dt) => dt.IsMage);
			this.GameController.ExhaustCoroutine(routine);
			yield return this.GameController.StartCoroutine(routine);
		}
	}
}
