/*
 * A Prince of Gluttons card. When played, it sets its own maximum life from the number of empty
 * supply piles. Its persistent effect unleashes once before running the shared base persistent
 * effect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.AeonsEnd.Engine;
using Handelabra.AeonsEnd.Engine.Controller;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
	public class MindguzzlerCardController : PrinceOfGluttonsNemesisCardController
	{
		public MindguzzlerCardController(GameController gameController, NemesisCard nemesisCard)
			: base(gameController, nemesisCard)
		{
		}

		public override IEnumerator Play()
		{
			// The value is 8 plus one for each empty pile. With 2 empty piles it is 10; with none
			// it is 8.
			int maxIncrease = 8 + GameController.GetSupplyPiles((l) => l.IsEmpty).Count();

			// SetMaxLife is applied to this card itself, and the value is computed once at play
			// time.
			IEnumerator coroutine = GameController.DoAction(GameController.SetMaxLife(this, this, maxIncrease, true));
			GameController.ExhaustCoroutine(coroutine);
			yield return GameController.StartCoroutine(coroutine);
		}

		public override IEnumerator PersistentEffect()
		{
			IEnumerator coroutine = GameController.DoAction(GameController.Unleash(this));
			GameController.ExhaustCoroutine(coroutine);
			yield return GameController.StartCoroutine(coroutine);

			// The base persistent effect runs only after the unleash has been yielded.
			coroutine = base.PersistentEffect();
			GameController.ExhaustCoroutine(coroutine);
			yield return GameController.StartCoroutine(coroutine);
			
		}
	}
}
