/*
 * Defines a Carapace Queen nemesis card with a to-discard option and a power. A mage may use the
 * to-discard effect only while holding at least 4 charges, and resolving it removes exactly 4. The
 * power runs three steps in order: play the top nemesis card, unleash, then play the top card
 * again.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.AeonsEnd.Engine;
using Handelabra.AeonsEnd.Engine.Model;
using Handelabra.AeonsEnd.Engine.Controller;
namespace Handelabra.AeonsEnd.Engine.Controller
{
		public class BlotTheSunCardController : CarapaceQueenNemesisCardController
		{
				public BlotTheSunCardController (GameController gameController, NemesisCard nemesisCard) : base (gameController, nemesisCard)
				{
				}

				public override bool CanResolveToDiscardEffect (MageController mageResolvingEffect)
				{
						// This gates ToDiscardEffect. For example, 3 charges returns false and 4
						// returns true, so when this check is honoured the -4 adjustment starts
						// from at least 4.
						return mageResolvingEffect.Charges >= 4;
				}

				public override IEnumerator ToDiscardEffect (MageController mageResolvingEffect)
				{
						//"[Mage] loses 4 Charges.",
						IEnumerator chargeCoroutine = GameController.DoAction (GameController.AdjustCharges (this, mageResolvingEffect, -4, false), true, true);
						GameController.ExhaustCoroutine.Invoke (chargeCoroutine);
						yield return GameController.StartCoroutine (chargeCoroutine);
				}

				/// <summary>
				/// Each step is created only after the previous one has been yielded, so the second
				/// nemesis play follows the first play and the unleash.
				/// </summary>
				public override IEnumerator PowerEffect ()
				{
						//Play the top card of the nemesis deck.
						IEnumerator playCoroutine1 = GameController.DoAction (GameController.NemesisUniqueAction (this), true, true);
						GameController.ExhaustCoroutine.Invoke (playCoroutine1);
						yield return GameController.StartCoroutine (playCoroutine1);
						//"Unleash.",
						IEnumerator unleashCoroutine = GameController.DoAction (GameController.Unleash (this), true, true);
						GameController.ExhaustCoroutine.Invoke (unleashCoroutine);
						yield return GameController.StartCoroutine (unleashCoroutine);
						//Play the top card of the nemesis deck.
						IEnumerator playCoroutine2 = GameController.DoAction(GameController.NemesisUniqueAction (this), true, true);
						GameController.ExhaustCoroutine.Invoke (playCoroutine2); 
						yield return GameController.StartCoroutine (playCoroutine2); 
				}
		}

}
