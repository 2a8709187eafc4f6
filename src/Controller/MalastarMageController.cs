/*
 * Gives this mage an ability to gain one spell from the top of a supply pile. Only piles whose top
 * card is a player spell are offered, and with none the ability does nothing. The gain choice is
 * run through ActivateGainCards, limited to those top cards and a count of 1, with the open
 * breaches of every mage passed along as locations.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Handelabra.AeonsEnd.Engine.Model;
using Handelabra;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class MalastarMageController : MageController
    {
        public MalastarMageController(GameController gameController, Model.Mage mage) : base(gameController, mage)
        {
        }

        public override IEnumerator UseAbility()
        {
            // Piles with a null top card fail the first check, so empty piles never qualify.
            var spellSupplies = GameController.GetSupplyPiles(l => l.TopCard != null && l.TopCard.IsPlayerCard && l.TopCard.ToPlayerCard().IsSpell)
                .Select(l => l.TopCard).ToList();
            
            if (spellSupplies.Any())
            {
                // Collects the open breaches of all mages, not only this one, and casts them to
                // LocationController for the gain call.
                var openBreaches = MageControllers.SelectMany(m => m.BreachControllers.Where(b => b.IsOpen)).Cast<LocationController>().ToList();
                var gainedCard = new List<SupplyPileActivation>();

                IEnumerator c = GameController.ActivateGainCards(this, c1 => spellSupplies.Contains(c1), MageController, 1, null, gainedCard, true, false, true, openBreaches);
                GameController.ExhaustCoroutine(c);
                yield return GameController.StartCoroutine(c);
            }
        }
    }
}
