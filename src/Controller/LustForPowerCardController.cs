/*
 * A corruption that deals 1 damage to its own mage and then gives that mage one charge. The damage
 * finishes before the charge is added.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.AeonsEnd.Engine;
using Handelabra.AeonsEnd.Engine.Controller;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
	public class LustForPowerCardController : CorruptionCardController
	{
		public LustForPowerCardController(GameController gameController, NemesisCard nemesisCard)
		: base(gameController, nemesisCard)
		{
		}

		public override IEnumerator ResolveCorruption()
		{
			// Self damage
			IEnumerator coroutine = GameController.DealDamage(this, this, 1, this.MageController);
			GameController.ExhaustCoroutine(coroutine);
			yield return GameController.StartCoroutine(coroutine);

			// Gain a charge
			coroutine = GameController.DoAction(GameController.AdjustCharges(this, this.MageController, 1, false), true, true);
			GameController.ExhaustCoroutine(coroutine);
			yield return GameController.StartCoroutine(coroutine);
		}
	}
}
