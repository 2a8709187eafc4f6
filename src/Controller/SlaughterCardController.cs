/*
 * Implements a nemesis card that, when played, unleashes and then deals 3 damage to Gravehold.
 */
using System.Collections.Generic;
using Handelabra.AeonsEnd.Engine.Model;
using System.Collections;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class SlaughterCardController : NemesisCardController
    {

        public SlaughterCardController(GameController gameController, NemesisCard nemesisCard) 
            : base(gameController, nemesisCard)
        {
        }

        public override IEnumerator Play()
        {
            var gameAction = GameController.Unleash(this);
            IEnumerator coroutine = GameController.DoAction(gameAction, true, true);
            GameController.ExhaustCoroutine(coroutine);
            yield return GameController.StartCoroutine(coroutine);

            // The damage is dealt only after the unleash has completed, so the two steps always
            // resolve in this order.
            coroutine = GameController.DealDamage(
                this,
                this,
                3,
                GraveholdController);
            GameController.ExhaustCoroutine(coroutine);
            yield return GameController.StartCoroutine(coroutine);
        }
    }
}
