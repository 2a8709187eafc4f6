/*
 * Nemesis card that unleashes twice and then has a chosen mage take 2 damage; the damage selection
 * starts only after both unleash actions have been yielded.
 */
using System.Collections;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class LayWasteCardController : NemesisCardController
    {
        public LayWasteCardController(GameController gameController, NemesisCard nemesisCard)
            : base(gameController, nemesisCard)
        {
        }

        public override IEnumerator Play()
        {
            //    Unleash twice. Any player takes 2 damage.
            var unleashAction = this.GameController.Unleash(this);

            var coroutine = this.GameController.DoAction(unleashAction);
            this.GameController.ExhaustCoroutine(coroutine);
            yield return this.GameController.StartCoroutine(coroutine);

            unleashAction = this.GameController.Unleash(this);

            coroutine = this.GameController.DoAction(unleashAction);
            this.GameController.ExhaustCoroutine(coroutine);
            yield return this.GameController.StartCoroutine(coroutine);

            // The target filter admits only mages, so Gravehold cannot be picked.
            coroutine = this.GameController.SelectTargetAndDealDamage(
                this,
                this,
                2,
                dt => dt.IsMage);

            this.GameController.ExhaustCoroutine(coroutine);
            yield return this.GameController.StartCoroutine(coroutine);
        }
    }
}
