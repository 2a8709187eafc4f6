/*
 * Defines a Carapace Queen card whose play unleashes twice. Its power returns half the Husks
 * rounded up, deals 2 damage to Gravehold per Husk returned, and then plays the top nemesis card.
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
		public class LegionBeaconCardController : CarapaceQueenNemesisCardController
		{
				public LegionBeaconCardController (GameController gameController, NemesisCard nemesisCard) : base (gameController, nemesisCard)
				{
				}

				public override IEnumerator Play ()
				{
						//"Unleash twice.",
						IEnumerator unleashCoroutine1 = GameController.DoAction(GameController.Unleash(this), true, true);
						GameController.ExhaustCoroutine.Invoke (unleashCoroutine1);
						yield return GameController.StartCoroutine (unleashCoroutine1);
						IEnumerator unleashCoroutine2 = GameController.DoAction(GameController.Unleash(this), true, true);
						GameController.ExhaustCoroutine.Invoke (unleashCoroutine2);
						yield return GameController.StartCoroutine (unleashCoroutine2);
				}

				public override IEnumerator PowerEffect ()
				{
						//"Return half of CQ's Husks (rounded up). Gravehold suffers 2 damage for each returned Husk. Play the top card of the nemesis deck."
						int discardCount = (int)Math.Ceiling ((double)CarapaceQueen.HuskTrack.Count () / 2);
						IEnumerator removeCoroutine = CarapaceQueen.RemoveHusks (discardCount);
						GameController.ExhaustCoroutine.Invoke (removeCoroutine);
						yield return GameController.StartCoroutine (removeCoroutine);
						// Damage is discardCount times 2. For example, 3 Husks returned means 6
						// damage, and an empty track means 0.
						IEnumerator damageCoroutine = GameController.DealDamage (this, this, discardCount * 2, GraveholdController, null, null, null);
						GameController.ExhaustCoroutine.Invoke (damageCoroutine);
						yield return GameController.StartCoroutine (damageCoroutine);
						IEnumerator playCoroutine = GameController.DoAction (GameController.NemesisUniqueAction (this), true, true);
						GameController.ExhaustCoroutine.Invoke (playCoroutine);
						yield return GameController.StartCoroutine (playCoroutine);
				}

				
		}

}
