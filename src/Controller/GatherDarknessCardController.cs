/*
 * Resolves a nemesis card that thins one mage's cards and then unleashes twice. A mage is picked,
 * preferring those whose deck and discard together hold at least 4 cards. That mage's discard goes
 * into the deck, the deck is shuffled, and up to 4 cards are destroyed from the top. The two
 * unleashes happen even if no mage ends up selected.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class GatherDarknessCardController : NemesisCardController
    {
        public GatherDarknessCardController(GameController gameController, NemesisCard nemesisCard)
            : base(gameController, nemesisCard)
        {
            
        }

        public override IEnumerator Play()
        {
            List<SelectTurnTakerActivation> storedResults = new List<SelectTurnTakerActivation>();
            // Deck and discard are counted together because the discard is merged into the deck
            // before anything is destroyed.
            IEnumerable<MageController> targets = (from ttc in MageControllers
                where ttc.Deck.NumberOfCards + ttc.Discard.NumberOfCards >= 4
                                      select ttc);
            // If no mage has 4 or more cards, every mage becomes a choice, so a selection is still
            // offered.
            if (!targets.Any())
            {
                targets = MageControllers;
            }
            IEnumerator coroutine = GameController.ActivateSelectTurnTaker(this, storedResults, targets, SelectTurnTakerReason.DestroyCards);
            GameController.ExhaustCoroutine(coroutine);
            yield return GameController.StartCoroutine(coroutine);

            TurnTakerController selected = GetSelectedTurnTaker(storedResults);
            if (selected != null)
            {
                // The move is skipped when the discard is empty. The shuffle below still runs
                // either way.
                if (selected.Discard.NumberOfCards > 0)
                {
                    GameAction action = GameController.BulkMoveCards(this, selected.Discard.CardControllers, selected.Deck, MoveCardReason.ShuffleCardsIntoLocation);
                    coroutine = GameController.DoAction(action);
                    GameController.ExhaustCoroutine(coroutine);
                    yield return GameController.StartCoroutine(coroutine);
                }
                GameAction shuffleAction = GameController.ShuffleCards(this, selected.Deck);
                coroutine = GameController.DoAction(shuffleAction);
                GameController.ExhaustCoroutine(coroutine);
                yield return GameController.StartCoroutine(coroutine);
                // A mage chosen through the fallback may have fewer than 4 cards. With a deck of 1
                // and a discard of 2, the merged deck holds 3, three are destroyed, and on the
                // fourth pass TopCard is null, so that pass does nothing.
                for (int i = 0; i < 4; i++)
                {
                    if (selected.Deck.TopCard != null)
                    {
                        GameAction destroyAction = GameController.DestroyCard(this, selected.Deck.TopCard, selected);
                        coroutine = GameController.DoAction(destroyAction);
                        GameController.ExhaustCoroutine(coroutine);
                        yield return GameController.StartCoroutine(coroutine);
                    }
                }
            }
            // This sits outside the selection block, so the unleashes happen whether or not a mage
            // was chosen.
            GameAction unleashAction = GameController.Unleash(this);
            coroutine = GameController.DoAction(unleashAction);
            GameController.ExhaustCoroutine(coroutine);
            yield return GameController.StartCoroutine(coroutine);
            unleashAction = GameController.Unleash(this);
            coroutine = GameController.DoAction(unleashAction);
            GameController.ExhaustCoroutine(coroutine);
            yield return GameController.StartCoroutine(coroutine);
        }
    }
}
