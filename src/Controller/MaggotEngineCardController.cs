/*
 * Defines a Carapace Queen card whose play unleashes three times and then sets max life to twice
 * the Husk count. Its persistent effect plays the top nemesis card and then runs the inherited
 * persistent effect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.AeonsEnd.Engine;
using Handelabra.AeonsEnd.Engine.Model;
using Handelabra.AeonsEnd.Engine.Controller;
namespace Handelabra.AeonsEnd.Engine.Controller
{
		public class MaggotEngineCardController : CarapaceQueenNemesisCardController
		{
				public MaggotEngineCardController (GameController gameController, NemesisCard nemesisCard) : base (gameController, nemesisCard)
				{
				}

				public override IEnumerator Play ()
				{
						//"Unleash 3 times.",
						for (int i = 0; i < 3; i++) {
								IEnumerator unleashCoroutine = GameController.DoAction (GameController.Unleash (this), true, true);
								GameController.ExhaustCoroutine.Invoke (unleashCoroutine);
								yield return GameController.StartCoroutine (unleashCoroutine);
						}
						//"Carapace Queen has 2 max hp for each Husk in play.",
						int hpValue = CarapaceQueen.HuskTrack.Count () * 2;
						// Both the source and the target passed to SetMaxLife are this card
						// controller.
						IEnumerator maxLifeCoroutine = GameController.DoAction (GameController.SetMaxLife (this, this, hpValue, true), true, true);
						GameController.ExhaustCoroutine.Invoke (maxLifeCoroutine);
						yield return GameController.StartCoroutine (maxLifeCoroutine);
				}

				public override IEnumerator PersistentEffect ()
				{
						//"Play the top card of the nemesis deck.",
						IEnumerator playCoroutine = GameController.DoAction (GameController.NemesisUniqueAction (this), true, true);
						GameController.ExhaustCoroutine.Invoke (playCoroutine);
						yield return GameController.StartCoroutine (playCoroutine);
						IEnumerator persistentEffect = base.PersistentEffect ();
						GameController.ExhaustCoroutine.Invoke (persistentEffect);
						yield return GameController.StartCoroutine (persistentEffect);
				}
		}
}
