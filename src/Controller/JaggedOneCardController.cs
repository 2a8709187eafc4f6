/*
 * Adds two unleashes to the start of a nemesis card's persistent effect. After both unleashes
 * finish, the base class's persistent effect runs.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class JaggedOneCardController : NemesisCardController
    {
        public JaggedOneCardController(GameController gameController, NemesisCard nemesisCard)
            : base(gameController, nemesisCard)
        {
            
        }

        public override IEnumerator PersistentEffect()
        {
            GameAction action = base.GameController.Unleash(this);
            IEnumerator coroutine = base.GameController.DoAction(action);
            base.GameController.ExhaustCoroutine(coroutine);
            yield return base.GameController.StartCoroutine(coroutine);

            action = base.GameController.Unleash(this);
            coroutine = base.GameController.DoAction(action);
            base.GameController.ExhaustCoroutine(coroutine);
            yield return base.GameController.StartCoroutine(coroutine);

            // The base behaviour is delegated to last, so it runs only after both unleashes have
            // finished.
            coroutine = base.PersistentEffect();
            base.GameController.ExhaustCoroutine(coroutine);
            yield return base.GameController.StartCoroutine(coroutine);
        }
    }
}
