/*
 * Minion whose persistent effect deals 2 damage to Gravehold before running the base persistent
 * behavior.
 */
using System.Collections;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class NeedlemawCardController : NemesisCardController
    {
        public NeedlemawCardController(GameController gameController, NemesisCard nemesisCard)
            : base(gameController, nemesisCard)
        {
        }

        public override IEnumerator PersistentEffect()
        {
            //    At the end of the environment turn, Gravehold suffers 2 damage.
            var coroutine = this.GameController.DealDamage(this, this, 2, GraveholdController);
            this.GameController.ExhaustCoroutine(coroutine);
            yield return this.GameController.StartCoroutine(coroutine);

            // Base behavior runs last, after this card's damage; keep this call when changing the
            // effect so the inherited steps still happen.
            coroutine = base.PersistentEffect();

            this.GameController.ExhaustCoroutine(coroutine);
            yield return this.GameController.StartCoroutine(coroutine);
        }
    }
}
