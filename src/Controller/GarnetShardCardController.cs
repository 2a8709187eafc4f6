/*
 * Implements a gem card whose play offers a choice of two effects: the owner gains 1 Aether, or
 * one prepped spell is cast. Play builds the effect list and hands it to the selection step. The
 * cast option runs CastPreppedSpellResponse, which gathers the prepped spells of every mage and
 * has the owner cast from them.
 */
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using Handelabra.AeonsEnd.Engine.Model;
using Handelabra.AeonsEnd.Engine.Controller;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class GarnetShardCardController : GemPlayerCardController
    {
        public GarnetShardCardController(GameController gameController, PlayerCard playerCard)
            : base(gameController, playerCard)
        {
        }

        public override IEnumerator Play()
        {
            // The Aether effect gets null as its last argument. The cast effect instead gets a
            // condition that is true only while some mage holds a prepped spell.
            var effects = new List<Effect>();

            // "Gain 1 {Aether}"
            effects.Add(new Effect(GameController, "Gain 1 {Aether}", (() => GameController.DoAction(GameController.GainAether(this, OwnerMageController, 1))), null));
            // "Cast any prepped spell"
            effects.Add(new Effect(GameController, "Cast any prepped spell",
                CastPreppedSpellResponse,
                (() => MageControllers.Any(m => m.PreppedSpellPlayerCardControllers.Any()))));

            IEnumerator coroutine = GameController.ActivateSelectEffect(this, effects);
            GameController.ExhaustCoroutine(coroutine);
            yield return GameController.StartCoroutine(coroutine);
        }

        protected IEnumerator CastPreppedSpellResponse()
        {
            IEnumerable<SpellPlayerCardController> spellCardControllers = MageControllers.SelectMany(m => m.PreppedSpellPlayerCardControllers);

            // The candidates span all mages, so the owner can cast a spell another mage prepped.
            IEnumerator coroutine = GameController.ActivateCastSpells(this, OwnerMageController, spellCardControllers, true, null, 1, false, 1, true);
            GameController.ExhaustCoroutine(coroutine);
            yield return GameController.StartCoroutine(coroutine);
        }
    }
}
