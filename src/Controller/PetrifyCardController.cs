/*
 * Blight Lord card that offers a choice between running the nemesis unique action twice and
 * dealing 8 damage to Gravehold. Neither option has an availability check, so both can always be
 * chosen.
 */
using System.Collections;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class PetrifyCardController : BlightLordNemesisCardController
    {
        public PetrifyCardController(GameController gameController, NemesisCard nemesisCard)
            : base(gameController, nemesisCard)
        {
        }

        public override IEnumerator Play()
        {
            // Choose one Tainted Jades advances Taint Track twice. Gravehold suffers 8 damage.
            var effect1 = new Effect(this.GameController,
                                     "Advance Tainted Track twice",
                                     AdvanceTrackResponse);

            var effect2 = new Effect(this.GameController,
                                     "Gravehold suffers 8 damage",
                                     () => this.GameController.DealDamage(this, this, 8, GraveholdController));

            var coroutine = this.GameController.ActivateSelectEffect(this, new Effect[] {effect1, effect2});
            this.GameController.ExhaustCoroutine(coroutine);
            yield return this.GameController.StartCoroutine(coroutine);
        }

        private IEnumerator AdvanceTrackResponse()
        {
            // Two separate actions of amount 1; the second is built only after the first has been
            // yielded.
            var action = this.GameController.NemesisUniqueAction(this, 1);

            var coroutine = this.GameController.DoAction(action);
            this.GameController.ExhaustCoroutine(coroutine);
            yield return this.GameController.StartCoroutine(coroutine);

            action = this.GameController.NemesisUniqueAction(this, 1);

            coroutine = this.GameController.DoAction(action);
            this.GameController.ExhaustCoroutine(coroutine);
            yield return this.GameController.StartCoroutine(coroutine);
        }
    }
}
