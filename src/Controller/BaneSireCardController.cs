/*
 * Implements a nemesis card whose persistent effect unleashes before running the base persistent
 * behaviour.
 */
using System.Collections.Generic;
using Handelabra.AeonsEnd.Engine.Model;
using System.Collections;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class BaneSireCardController : NemesisCardController
    {

        public BaneSireCardController(GameController gameController, NemesisCard nemesisCard) 
            : base(gameController, nemesisCard)
        {

        }

        public override IEnumerator PersistentEffect()
        {
            // The unleash is finished before the base step starts.
            var gameAction = GameController.Unleash(this);
            IEnumerator coroutine = GameController.DoAction(gameAction, true, true);
            GameController.ExhaustCoroutine(coroutine);
            yield return GameController.StartCoroutine(coroutine);

            // Calling the base keeps the shared persistent handling in place, which a bare
            // override would drop.
            coroutine = base.PersistentEffect();
            GameController.ExhaustCoroutine(coroutine);
            yield return GameController.StartCoroutine(coroutine);
        }
    }
}
