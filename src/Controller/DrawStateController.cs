/*
 * Runs the draw step for whichever turn taker owns the state, then hands off to that owner's
 * EndOfTurn state. A mage draws up to the hand size the game controller reports; a nemesis plays
 * the top card of its deck, or, when that deck is empty and the game is not over, unleashes three
 * times.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.AeonsEnd;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class DrawStateController : StateController
    {
        #region Constructors

        public DrawStateController(GameController gameController, State state)
            : base(gameController, state)
        {
        }

        #endregion

        #region Methods

        public override bool UsesRunState
        {
            get { return true; }
        }

        public override IEnumerator RunState(bool fromSavedGame)
        {
            if (this.OwnerTurnTakerController.IsMage)
            {
                // The count is the reported hand size minus the cards held; with a hand size of 5
                // and 2 cards held this gives 3, while a full or larger hand gives zero or less
                // and nothing is drawn.
                int numToDraw = this.GameController.GetMageDrawHandSize(this.OwnerMageController) - this.OwnerMageController.Hand.NumberOfCards;
                // draw back up to the hand size
                if (numToDraw > 0)
                {
                    IEnumerator coroutine = this.GameController.DrawCards(this, this.OwnerMageController, numToDraw);
                    this.GameController.ExhaustCoroutine(coroutine);
                    yield return this.GameController.StartCoroutine(coroutine);
                }
            }
            else if (this.OwnerTurnTakerController.IsNemesis)
            {
                // TopCard being null means the nemesis deck is empty, which switches to the
                // unleash branch.
                CardController card = this.NemesisController.Deck.TopCard;
                if (card != null)
                {
                    GameAction action = this.GameController.PlayCard(this, card);
                    IEnumerator coroutine = this.GameController.DoAction(action);
                    this.GameController.ExhaustCoroutine(coroutine);
                    yield return this.GameController.StartCoroutine(coroutine);
                }
                else if (!this.GameController.IsGameOver)
                {
                    // Each unleash is built and run as its own action before the next one is
                    // built, three in all.
                    for (int i = 0; i < 3; i++)
                    {
                        GameAction action = this.GameController.Unleash(this);
                        IEnumerator coroutine = this.GameController.DoAction(action);
                        this.GameController.ExhaustCoroutine(coroutine);
                        yield return this.GameController.StartCoroutine(coroutine);
                    }
                }
            }
        }

        public override StateController GetNextStateController()
        {
            // After drawing, end turn
            return this.OwnerTurnTakerController.FindStateControllerForTurnTaker(StateType.EndOfTurn);
        }

        public override string ToFriendlyString()
        {
            // Mirrors the branches of RunState; an owner that is neither mage nor nemesis gets the
            // Unknown text.
            if (this.OwnerTurnTakerController.IsMage)
            {
                return this.OwnerTurnTakerController.Title + " places played gems/relics into their discard, and draws back up to 5 cards...";
            }
            else if (this.OwnerTurnTakerController.IsNemesis)
            {
                return this.OwnerTurnTakerController.Title + " draws the top card of their deck...";
            }
            return "Unknown";
        }

        #endregion
    }
}
