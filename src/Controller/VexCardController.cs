/*
 * Defines a Crooked Mask card whose play discards the top nemesis card twice, collecting both
 * discard actions in one list. It then deals 4 damage to Gravehold for each tier 3 nemesis card
 * that was actually discarded.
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
		public class VexCardController : CrookedMaskNemesisCardController
		{
				public VexCardController (GameController gameController, NemesisCard nemesisCard) : base (gameController, nemesisCard)
				{
				}

				public override IEnumerator Play ()
				{
						//"Discard the top 2 cards of the nemesis deck.",
						List<DiscardCardAction> storedDiscardActions = new List<DiscardCardAction> ();
						IEnumerator discardCoroutine = GameController.DiscardCard (this, NemesisController.Deck.TopCard, storedDiscardActions);
						GameController.ExhaustCoroutine.Invoke (discardCoroutine);
						yield return GameController.StartCoroutine (discardCoroutine);
						// TopCard is read again after the first discard has been yielded, so this
						// call uses the deck's top card at that point.
						discardCoroutine = GameController.DiscardCard (this, NemesisController.Deck.TopCard, storedDiscardActions);
						GameController.ExhaustCoroutine.Invoke (discardCoroutine);
						yield return GameController.StartCoroutine (discardCoroutine);
						//"Crooked Mask deals 4 damage to Gravehold for each card with tier 3 discarded."
						IEnumerable<DiscardCardAction> tierThreeDiscards = storedDiscardActions.Where (dc => dc.WasCardDiscarded && dc.CardBeingDiscarded.IsNemesisCard && dc.CardBeingDiscarded.ToNemesisCard ().Tier == 3);
						// When no tier 3 card was discarded, no damage action is created.
						if (tierThreeDiscards.Any ()) {
								int damage = tierThreeDiscards.Count () * 4;
								discardCoroutine = GameController.DealDamage (this, this, damage, GraveholdController, null, null, null);
								GameController.ExhaustCoroutine.Invoke (discardCoroutine);
								yield return GameController.StartCoroutine (discardCoroutine);
						}
				}
		}
}
