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
		public class TemptCardController : CrookedMaskNemesisCardController
		{
				public TemptCardController (GameController gameController, NemesisCard nemesisCard) : base (gameController, nemesisCard)
				{
				}

				public override IEnumerator Play ()
				{
						//"Choose a player with the most [crystal] cards in hand. That player discards all [crystal] cards in hand.",
						IEnumerable<MageController> tiedMages = GameController.GetMageWithMostOrLeast (TurnTakerWithMostReason.Cards, true, c => c.Identifier == "Crystal" && c.OwnerLocationController.IsHand);
						//Let the players decide on ties
						List<SelectTurnTakerActivation> storedResults = new List<SelectTurnTakerActivation> ();
						// The players pick one of the tied mages, who discards every Crystal card
						// in hand.
						IEnumerator persistentCoroutine = GameController.SelectTurnTakersAndDoAction (this, tiedMages.ToList<TurnTakerController>(), tt => GameController.DiscardCards (this, tt.ToMage ().Hand.CardControllers.Where (cc => cc.Identifier == "Crystal"), MoveCardReason.DiscardPlayerCard, null, false), SelectTurnTakerReason.DiscardCards, storedResults, 1, null, false, true, null);
						GameController.ExhaustCoroutine.Invoke (persistentCoroutine);
						yield return GameController.StartCoroutine (persistentCoroutine);
						//The mage that was chosen
						MageController targetMage = GetSelectedMage (storedResults);
						//"Crooked Mask deals 3 damage to that player.",
						persistentCoroutine = GameController.DealDamage (this, this, 3, targetMage, null, null, null);
						GameController.ExhaustCoroutine.Invoke (persistentCoroutine);
						yield return GameController.StartCoroutine (persistentCoroutine);
						//"That player may gain a (<= 4 cost) supply card."
						List<CardController> viableSupplies = GameController.GetSupplyPiles (l => l.TopCard != null && l.TopCard.Cost <= 4, true).Select (l => l.TopCard).ToList ();
						// The mage that was chosen and damaged may gain 1 card, only from this
						// list.
						persistentCoroutine = GameController.ActivateGainCards (this, card => viableSupplies.Contains (card), targetMage, 1, null, null, true);
						GameController.ExhaustCoroutine.Invoke (persistentCoroutine);
						yield return GameController.StartCoroutine (persistentCoroutine);
				}
		}
}
