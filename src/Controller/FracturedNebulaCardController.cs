/*
 * Implements a Wayward One power card that first runs a nemesis-specific action with value 4. It
 * then offers a discard of 2 prepped spells aligned with the nemesis. Gravehold takes 8 damage
 * minus 4 for each spell actually discarded.
 */
using System;
using System.Collections.Generic;
using Handelabra.AeonsEnd.Engine.Model;
using System.Collections;
using System.Linq;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class FracturedNebulaCardController : WaywardOneNemesisCardController
    {

        public FracturedNebulaCardController(GameController gameController, NemesisCard nemesisCard) 
            : base(gameController, nemesisCard)
        {
        }

        public override IEnumerator PowerEffect()
        {
            var gameAction = GameController.NemesisUniqueAction(this, 4);
            IEnumerator coroutine = GameController.DoAction(gameAction, true, true);
            GameController.ExhaustCoroutine(coroutine);
            yield return GameController.StartCoroutine(coroutine);

            List<DiscardCardAction> storedDiscards = new List<DiscardCardAction>();
            coroutine = GameController.SelectAndDiscardCards(this,
                 (c) => c.IsPlayerCard && 
                    c.ToPlayerCard().IsSpell && 
                    c.ToPlayerCard().ToSpell().OwnerBreachController != null &&
                    IsSpellAligned(c.ToPlayerCard().ToSpell(), WaywardOne),
                null,
                2,
                null,
                true,
                storedDiscards);
            GameController.ExhaustCoroutine(coroutine);
            yield return GameController.StartCoroutine(coroutine);

            // The reduction counts only actions whose WasCardDiscarded is true. With no discards
            // Gravehold takes 8, with 1 it takes 4, and with 2 the result is 0 and no damage is
            // dealt.
            int numberOfDamage = 8;
            var discardedCards = storedDiscards.Where(dc => dc.WasCardDiscarded).Select(dc => dc.CardBeingDiscarded);
            numberOfDamage -= discardedCards.Count() * 4;

            // A zero or negative result skips the damage call altogether.
            if (numberOfDamage > 0)
            {
                coroutine = GameController.DealDamage(
                    this,
                    this,
                    numberOfDamage,
                    GraveholdController
                );
                GameController.ExhaustCoroutine(coroutine);
                yield return GameController.StartCoroutine(coroutine);
            }
        }
    }
}
