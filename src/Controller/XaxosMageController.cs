/*
 * Xaxos's ability hands out up to 4 charges among ally mages that can gain charges, then reveals
 * cards from the turn order deck and has the player put them back one by one. When the combined
 * shortfall is 4 or less, or only one mage qualifies, each qualifying mage is filled
 * automatically, capped at 4. Otherwise the player spreads 4 charges through ActivateExclusive.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
	public class XaxosMageController : MageController
	{
		public XaxosMageController(GameController gameController, Mage mage) : base(gameController, mage)
		{
		}

		public override IEnumerator UseAbility()
		{
            List<MageController> mageControllersWithAbility = AllyMageControllers.Where((MageController mc) => mc.CanGainCharges).ToList();
            // Sums each mage's gap to its ability cost: gaps of 1 and 2 make 3, so both fill
            // automatically, while gaps of 3 and 3 make 6, so the player chooses.
            int chargesNeeded = mageControllersWithAbility.Sum((MageController mc) => mc.AbilityRequiredCharges - mc.Charges);

            if (4 >= chargesNeeded || mageControllersWithAbility.Count() == 1)
            {
                foreach (var mc in mageControllersWithAbility)
                {
                    int chargesToGain = mc.AbilityRequiredCharges - mc.Charges;
                    // With a single qualifying mage the gap can exceed 4; a mage needing 5 gains
                    // only 4.
                    if (chargesToGain > 4)
                        chargesToGain = 4;
                    var gainChargesAction = GameController.AdjustCharges(this, mc, chargesToGain, false);
                    var coroutine = GameController.DoAction(gainChargesAction);
                    GameController.ExhaustCoroutine(coroutine);
                    yield return GameController.StartCoroutine(coroutine);
                }
            }
            else
            {
                List<GainChargeActivation> gainChargeActivations = new List<GainChargeActivation>();
                foreach (var mc in mageControllersWithAbility)
                {
                    gainChargeActivations.Add(CreateGainChargeActivation(mc, false));
                }

                if (gainChargeActivations.Any())
                {
                    IEnumerator coroutine = GameController.ActivateExclusive(this, gainChargeActivations, 4, false);
                    GameController.ExhaustCoroutine(coroutine);
                    yield return GameController.StartCoroutine(coroutine);
                }
            }

            List<RevealCardsAction> storedReveals = new List<RevealCardsAction>();
			// Passes null for the count and collects the reveal through storedReveals, which is
			// read below.
			IEnumerator revealCoroutine = GameController.RevealTopCardsOfLocation(this, TurnOrderDeck, null, storedReveals);
			GameController.ExhaustCoroutine(revealCoroutine);
			yield return GameController.StartCoroutine(revealCoroutine);

			if (storedReveals != null && storedReveals.Any())
			{
				RevealCardsAction reveal = storedReveals.FirstOrDefault();
				if (reveal != null)
				{
					List<CardController> revealedCards = reveal.CardsBeingRevealed.ToList();
					// The number of picks equals the number of cards revealed, so every revealed
					// card is moved back to TurnOrderDeck at position 0, in the order the player
					// picks them.
					IEnumerator returnCoroutine = GameController.SelectCardsAndDoAction(this, revealedCards, (CardController cc)
						=> GameController.DoAction(GameController.MoveCard(this, cc, TurnOrderDeck, MoveCardReason.ReturnOrReplaceCard, 0)), SelectCardReason.ReturnToDeck, null, revealedCards.Count());
					GameController.ExhaustCoroutine(returnCoroutine);
					yield return GameController.StartCoroutine(returnCoroutine);
				}
			}

			yield break;
		}
	}
}
