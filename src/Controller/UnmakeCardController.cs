/*
 * Resolves a nemesis card that unleashes twice and then strikes chosen mages. Play keeps only the
 * mages whose deck and discard together hold at least 3 cards, and passes them to
 * SelectTurnTakersAndDoAction. That call runs DestroyDamageResponse for each chosen mage.
 * DestroyDamageResponse destroys 3 cards from the top of the deck, refilling from the discard when
 * needed, and then deals 3 damage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class UnmakeCardController : NemesisCardController
    {
        public UnmakeCardController(GameController gameController, NemesisCard nemesisCard)
            : base(gameController, nemesisCard)
        {
            
        }

        public override IEnumerator Play()
        {
            GameAction action = base.GameController.Unleash(this);
            IEnumerator coroutine = base.GameController.DoAction(action);
            base.GameController.ExhaustCoroutine(coroutine);
            yield return base.GameController.StartCoroutine(coroutine);

            action = base.GameController.Unleash(this);
            coroutine = base.GameController.DoAction(action);
            base.GameController.ExhaustCoroutine(coroutine);
            yield return base.GameController.StartCoroutine(coroutine);

            // Deck and discard are counted together because DestroyDamageResponse refills an empty
            // deck from the discard partway through.
            List<TurnTakerController> targets = (from ttc in MageControllers
                where ttc.Deck.NumberOfCards + ttc.Discard.NumberOfCards >= 3
                select ttc).ToList<TurnTakerController>();

            coroutine = GameController.SelectTurnTakersAndDoAction(this, targets, DestroyDamageResponse,
                SelectTurnTakerReason.DestroyCards, null, 1, null, false, true, 3);
            GameController.ExhaustCoroutine(coroutine);
            yield return GameController.StartCoroutine(coroutine);
        }

        private IEnumerator DestroyDamageResponse(TurnTakerController ttc)
        {
            // For example, with a deck of 1 and a discard of 2: the first pass destroys the deck
            // card. The second pass finds the deck empty, moves the discard into it, and destroys
            // the new top card. The third pass destroys the last one.
            for (int i = 0; i < 3; i++)
            {
                CardController cc = ttc.Deck.TopCard;
                if (cc == null)
                {
                    GameAction action = GameController.BulkMoveCards(this, ttc.Discard.CardControllers, ttc.Deck, MoveCardReason.ReplenishDeckWithDiscard);
                    IEnumerator coroutine = GameController.DoAction(action);
                    base.GameController.ExhaustCoroutine(coroutine);
                    yield return base.GameController.StartCoroutine(coroutine);

                    // Top card is read again after the refill. If the discard was also empty it
                    // stays null, and the destroy below is skipped.
                    cc = ttc.Deck.TopCard;
                }
                if (cc != null)
                {
                    GameAction destroyAction = GameController.DestroyCard(this, cc, ttc);
                    IEnumerator coroutine = GameController.DoAction(destroyAction);
                    GameController.ExhaustCoroutine(coroutine);
                    yield return GameController.StartCoroutine(coroutine);
                }
            }
            // The damage happens after the loop even when fewer than 3 cards were destroyed.
            IEnumerator coroutine2 = GameController.DealDamage(this, this, 3, ttc);
            GameController.ExhaustCoroutine(coroutine2);
            yield return GameController.StartCoroutine(coroutine2);
        }
    }
}
