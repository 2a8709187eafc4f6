/*
 * A corruption that deals 1 damage to its own mage and then has that mage deal 2 damage. The first
 * step finishes before the second is created.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.AeonsEnd.Engine;
using Handelabra.AeonsEnd.Engine.Controller;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
	public class FeverOfWarCardController : CorruptionCardController
	{
		public FeverOfWarCardController(GameController gameController, NemesisCard nemesisCard)
		: base(gameController, nemesisCard)
		{
		}

		public override IEnumerator ResolveCorruption()
		{
			IEnumerator damageCoroutine;

			//Deal the mage 1 damage
			damageCoroutine = GameController.DealDamage(this, this, 1, this.MageController);
			GameController.ExhaustCoroutine(damageCoroutine);
			yield return GameController.StartCoroutine(damageCoroutine);

			//The mage deals 2 damage
			damageCoroutine = GameController.DealDamage(this, this.MageController, 2);
			GameController.ExhaustCoroutine(damageCoroutine);
			yield return GameController.StartCoroutine(damageCoroutine);			
		}
	}
}
