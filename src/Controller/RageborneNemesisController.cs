/*
 * Runs a nemesis whose strike cards sit in a separate deck and whose fury is counted in tokens.
 * Setup shuffles that deck and adds one token, and each Unleash adds one more. At the end of a
 * turn with at least four tokens, RageborneStrike plays the top strike card, returns it to the
 * deck, reshuffles and then spends tokens. Each step is a coroutine that is yielded to completion
 * before the next one starts.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.AeonsEnd;
using Handelabra.AeonsEnd.Engine.Model;
using Handelabra.AeonsEnd.Engine.Controller;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class RageborneNemesisController : NemesisController
    {
        /// <summary>
        /// The strike deck is the nemesis-specific deck, so the shuffles and card moves here all
        /// act on the same location.
        /// </summary>
        public LocationController StrikeDeck { get { return this.NemesisSpecificDeck; } }

        /// <summary>
        /// Reads the token count from the NemesisController property; the end-of-turn trigger
        /// compares this value with 4.
        /// </summary>
        public int FuryTokens
        {
            get { return this.NemesisController.Tokens; }
        }

        public RageborneNemesisController(GameController gameController, Nemesis nemesis)
          : base(gameController, nemesis)
        {
        }

        /// <summary>
        /// The deck is shuffled before the first token is added, so play starts with one fury
        /// token.
        /// </summary>
        public override IEnumerator SetupGame()
        {
            GameAction shuffle = base.GameController.ShuffleCards(this, StrikeDeck);
            IEnumerator coroutine = base.GameController.DoAction(shuffle);
            base.GameController.ExhaustCoroutine(coroutine);
            yield return base.GameController.StartCoroutine(coroutine);

            coroutine = base.GameController.AdjustNemesisTokens(this, 1, null, true);
            base.GameController.ExhaustCoroutine(coroutine);
            yield return base.GameController.StartCoroutine(coroutine);
            yield break;
        }

        public override void AddTriggers()
        {
            // perform rageborne strike at end of turn when at least 4 fury tokens
            AddChangeStateTrigger(this, StateType.EndOfTurn, a => RageborneStrike(), a => FuryTokens >= 4);
        }

        /// <summary>
        /// Each Unleash adds one token and plays no card; strikes happen only through the
        /// end-of-turn trigger.
        /// </summary>
        public override IEnumerator Unleash()
        {
            IEnumerator coroutine = base.GameController.AdjustNemesisTokens(this, 1, null, true);
            base.GameController.ExhaustCoroutine(coroutine);
            yield return base.GameController.StartCoroutine(coroutine);
            yield break;
        }

        /// <summary>
        /// Passing spendFury as false plays and reshuffles a strike card without changing the token
        /// count.
        /// </summary>
        public IEnumerator RageborneStrike(bool spendFury = true)
        {
            GameAction action = GameController.PlayCard(this, this.NemesisSpecificDeck.TopCard, null);

            IEnumerator coroutine = base.GameController.DoAction(action);
            base.GameController.ExhaustCoroutine(coroutine);
            yield return base.GameController.StartCoroutine(coroutine);

            // Only a resulting PlayCardAction exposes the played card, so without one the card is
            // not returned and the deck is not reshuffled.
            if (action != null && action is PlayCardAction)
            {
                CardController cardController = (action as PlayCardAction).CardBeingPlayed;

                // The played card goes back into the strike deck and is shuffled in, so the deck
                // keeps the same cards from strike to strike.
                GameAction returnAction = GameController.MoveCard(this, cardController, this.NemesisSpecificDeck, MoveCardReason.ResolvingEffect, null, null);
                coroutine = base.GameController.DoAction(returnAction);
                base.GameController.ExhaustCoroutine(coroutine);
                yield return base.GameController.StartCoroutine(coroutine);

                GameAction gameAction = GameController.ShuffleCards(this, NemesisSpecificDeck);
                coroutine = base.GameController.DoAction(gameAction);
                base.GameController.ExhaustCoroutine(coroutine);
                yield return base.GameController.StartCoroutine(coroutine);
            }

            if (spendFury)
            {
                // On normal difficulty a strike at 4 tokens leaves 1. On increased difficulty it
                // spends only 1 and leaves 3, so one more Unleash brings the count back to 4.
                int delta = -3;
                if (IncreasedDifficulty)
                {
                    delta = -1;
                }
                coroutine = base.GameController.AdjustNemesisTokens(this, delta, null, true);
                base.GameController.ExhaustCoroutine(coroutine);
                yield return base.GameController.StartCoroutine(coroutine);
            }
            yield break;
        }
    }
}
