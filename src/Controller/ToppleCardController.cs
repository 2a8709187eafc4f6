/*
 * Resolves a nemesis card that unleashes twice and then deals 4 damage to Gravehold, each step
 * finishing before the next starts.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class ToppleCardController : NemesisCardController
    {
        public ToppleCardController(GameController gameController, NemesisCard nemesisCard)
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

            // The damage comes after both unleashes, because each coroutine is yielded in turn.
            coroutine = base.GameController.DealDamage(this, this, 4, base.GraveholdController);
            base.GameController.ExhaustCoroutine(coroutine);
            yield return base.GameController.StartCoroutine(coroutine);
        }
    }
}
