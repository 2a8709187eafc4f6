/*
 * Defines a Carapace Queen card whose play runs three steps in order: play the top nemesis card,
 * unleash, then play the top nemesis card again.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.AeonsEnd.Engine;
using Handelabra.AeonsEnd.Engine.Model;
using Handelabra.AeonsEnd.Engine.Controller;
namespace Handelabra.AeonsEnd.Engine.Controller
{
		public class SpawnCardController : CarapaceQueenNemesisCardController
		{
				public SpawnCardController (GameController gameController, NemesisCard nemesisCard) : base (gameController, nemesisCard)
				{
				}

				public override IEnumerator Play ()
				{
						//Play the top card of the nemesis deck.
						IEnumerator playCoroutine1 = GameController.DoAction (GameController.NemesisUniqueAction (this), true, true);
						GameController.ExhaustCoroutine.Invoke (playCoroutine1);
						// The later unleash and second nemesis play are only created after this
						// first play has been yielded.
						yield return GameController.StartCoroutine (playCoroutine1);
						//"Unleash.",
						IEnumerator unleashCoroutine = GameController.DoAction(GameController.Unleash(this), true, true);
						GameController.ExhaustCoroutine.Invoke (unleashCoroutine);
						yield return GameController.StartCoroutine (unleashCoroutine);
						//Play the top card of the nemesis deck.
						IEnumerator playCoroutine2 = GameController.DoAction (GameController.NemesisUniqueAction (this), true, true);
						GameController.ExhaustCoroutine.Invoke (playCoroutine2);
						yield return GameController.StartCoroutine (playCoroutine2);
				}
		}

}
