/*
 * Blight Lord minion whose persistent effect deals 3 damage to a chosen mage, then runs the
 * nemesis unique action if its own life is 8 or less, and finally runs the base persistent
 * behavior.
 */
using System.Collections;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class VerdigraCardController : BlightLordNemesisCardController
    {
        public VerdigraCardController(GameController gameController, NemesisCard nemesisCard)
            : base(gameController, nemesisCard)
        {
        }

        public override IEnumerator PersistentEffect()
        {
            // Any player suffers 3 damage.

            var coroutine = this.GameController.SelectTargetAndDealDamage(this,
                                                                          this,
                                                                          3,
                                                                          dt => dt.IsMage);

            this.GameController.ExhaustCoroutine(coroutine);
            yield return this.GameController.StartCoroutine(coroutine);

            // If this has 8 life or less, advance the taint track.
            if (this.Life <= 8)
            {
                var action = this.GameController.NemesisUniqueAction(this, 1);

                coroutine = this.GameController.DoAction(action);
                this.GameController.ExhaustCoroutine(coroutine);
                yield return this.GameController.StartCoroutine(coroutine);
            }
            // Runs whether or not the life check passed.
            coroutine = base.PersistentEffect();
            this.GameController.ExhaustCoroutine(coroutine);
            yield return this.GameController.StartCoroutine(coroutine);
        }
    }
}
