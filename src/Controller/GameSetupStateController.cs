/*
 * Sets up a new game by running the nemesis setup and then each mage's setup in the order the game
 * controller lists the mages, each run to its end before the next starts. Control then goes to
 * DetermineNextTurnStateController, so the first turn is chosen by flipping the turn order deck.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.AeonsEnd;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class GameSetupStateController : StateController
    {
        #region Constructors

        public GameSetupStateController(GameController gameController, State state)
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

            IEnumerator coroutine;
            // Nemesis setup comes first, so every mage setup runs after it.
            coroutine = this.NemesisController.SetupGame();
            this.GameController.ExhaustCoroutine(coroutine);
            yield return this.GameController.StartCoroutine(coroutine);

            foreach (MageController mc in this.GameController.MageControllers)
            {
                coroutine = mc.SetupGame();
                this.GameController.ExhaustCoroutine(coroutine);
                yield return this.GameController.StartCoroutine(coroutine);
            }
        }

        public override StateController GetNextStateController()
        {
            // Setup leads straight into the turn order flip rather than naming a fixed first
            // player.
            return this.GameController.DetermineNextTurnStateController;
        }

        public override string ToFriendlyString()
        {
            return this.NemesisController.Title + " sets up the game...";
        }

        #endregion
    }
}
