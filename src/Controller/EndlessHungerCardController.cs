/*
 * A corruption that deals 3 damage to Gravehold and then has its mage gain 2 life, strictly in
 * that order.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.AeonsEnd.Engine;
using Handelabra.AeonsEnd.Engine.Controller;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
	public class EndlessHungerCardController : CorruptionCardController
	{
		public EndlessHungerCardController(GameController gameController, NemesisCard nemesisCard)
		: base(gameController, nemesisCard)
		{
		}

		public override IEnumerator ResolveCorruption()
		{
			// Deal 3 damage
			IEnumerator coroutine = GameController.DealDamage(this, this, 3, GraveholdController);
			GameController.ExhaustCoroutine(coroutine);
			yield return GameController.StartCoroutine(coroutine);

			// The mage gains 2 life
			coroutine = GameController.DoAction(GameController.GainLife(this, this.MageController, 2), true, true);
			GameController.ExhaustCoroutine(coroutine);
			yield return GameController.StartCoroutine(coroutine);
		}
	}
}
