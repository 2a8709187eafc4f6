/*
 * A corruption that deals 2 damage to Gravehold and then focuses one of the resolving mage's
 * breaches. The damage finishes before the focus selection is created.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.AeonsEnd.Engine;
using Handelabra.AeonsEnd.Engine.Controller;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
	public class DeliriumVeilCardController : CorruptionCardController
	{
		public DeliriumVeilCardController(GameController gameController, NemesisCard nemesisCard)
		: base(gameController, nemesisCard)
		{
		}

		public override IEnumerator ResolveCorruption()
		{
			// Deal 2 damage
			IEnumerator coroutine = GameController.DealDamage(this, this, 2, GraveholdController);
			GameController.ExhaustCoroutine(coroutine);
			yield return GameController.StartCoroutine(coroutine);

			// Focus one of the mage's breaches
			coroutine = GameController.SelectAndFocusBreach(this, (bc) => bc.OwnerMageController == this.MageController, null, null);
			GameController.ExhaustCoroutine(coroutine);
			yield return GameController.StartCoroutine(coroutine);
		}
	}
}
