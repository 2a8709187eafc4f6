/*
 * Defines a Crooked Mask card with a to-discard effect, available to a mage holding at least 4
 * cards, that discards 4 cards and then draws 1. Its power heals Gravehold by 3 and then Crooked
 * Mask by 13, in that order.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.AeonsEnd.Engine;
using Handelabra.AeonsEnd.Engine.Model;
using Handelabra.AeonsEnd.Engine.Controller;
namespace Handelabra.AeonsEnd.Engine.Controller
{
		public class TwistingMadnessCardController : CrookedMaskNemesisCardController
		{
				public TwistingMadnessCardController (GameController gameController, NemesisCard nemesisCard) : base (gameController, nemesisCard)
				{
				}

				public override bool CanResolveToDiscardEffect (MageController mageResolvingEffect)
				{
						// This counts all cards in hand. For example, 3 cards returns false, and 4
						// or more returns true.
						return mageResolvingEffect.Hand.NumberOfCards >= 4;
				}

				public override IEnumerator ToDiscardEffect (MageController mageResolvingEffect)
				{
						//"[Mage] discards 4 cards.",
						IEnumerator discardCoroutine = GameController.ActivateDiscardCardsFromHand (this, mageResolvingEffect, 4, null, false);
						GameController.ExhaustCoroutine.Invoke (discardCoroutine);
						yield return GameController.StartCoroutine (discardCoroutine);
						//"Draw 1 card."
						IEnumerator drawCoroutine = GameController.DrawCards (this, mageResolvingEffect, 1);
						GameController.ExhaustCoroutine.Invoke (drawCoroutine);
						yield return GameController.StartCoroutine (drawCoroutine);
				}

				public override IEnumerator PowerEffect ()
				{
						//"Gravehold gains 3 life, Crooked Mask gains 13 life.",
						IEnumerator gainCoroutine = GameController.DoAction (GameController.GainLife (this, GraveholdController, 3), true, true);
						GameController.ExhaustCoroutine.Invoke(gainCoroutine);
						yield return GameController.StartCoroutine (gainCoroutine);
						gainCoroutine = GameController.DoAction (GameController.GainLife(this, CrookedMask, 13), true, true);
						GameController.ExhaustCoroutine.Invoke(gainCoroutine);
						yield return GameController.StartCoroutine (gainCoroutine);
				}
		}
}
