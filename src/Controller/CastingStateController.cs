/*
 * Runs the casting step of a mage's turn: when the owning mage has prepped spells, it offers cast
 * activations built from those spells plus a continue option, and control then moves to the
 * owner's EndOfCasting state. With nothing prepped, no activations are offered and the state
 * passes straight through.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.AeonsEnd;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class CastingStateController : StateController
    {
        #region Constructors

        public CastingStateController(GameController gameController, State state)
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
            // Cast prepped spell card(s)
            var spellCardControllers = this.OwnerMageController.PreppedSpellPlayerCardControllers.ToList();
            if (spellCardControllers.Any())
            {
                var activations = CreateCastSpellActivations(this.MageController, spellCardControllers).Cast<Activation>().ToList();
                // The continue activation is added after all the cast activations, giving the
                // player a way to end casting, tagged with FinishedCastingSpells.
                activations.Add(CreateContinueActivation(this.MageController, ContinueReason.FinishedCastingSpells));
                this.GameController.Activate(this, activations);
            }
            // Yields once whether or not anything was activated, so the coroutine always finishes
            // after a single step.
            yield return null;
        }

        public override StateController GetNextStateController()
        {
            // After casting, go to EndOfCasting
            return this.OwnerTurnTakerController.FindStateControllerForTurnTaker(StateType.EndOfCasting);
        }

        public override string ToFriendlyString()
        {
            // The text depends only on whether any spells are prepped, matching the branch
            // RunState takes.
            if (this.OwnerMageController.PreppedSpellPlayerCardControllers.Any())
            {
                return this.OwnerTurnTakerController.Title + " has a chance to cast their prepped spells...";
            }
            else
            {
                return this.OwnerMageController.Title + " has no prepped spells to cast.";
            }
        }

        #endregion
    }
}
