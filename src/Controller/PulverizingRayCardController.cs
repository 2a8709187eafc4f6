/*
 * Nemesis card whose power effect repeats a two-way choice six times: Gravehold suffers 3 damage,
 * or a player discards a gem from hand. Each round builds fresh Effect objects labelled with the
 * round number, from (1/6) to (6/6).
 */
using System.Collections;
using Handelabra.AeonsEnd.Engine.Model;
using System.Linq;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class PulverizingRayCardController : NemesisCardController
    {
        public PulverizingRayCardController(GameController gameController, NemesisCard nemesisCard)
            : base(gameController, nemesisCard)
        {
        }

        public override IEnumerator PowerEffect()
        {
            for (int i = 0; i < 6; i++)
            {
                //    Gravehold suffers 3 damage. Any player discards a gem in hand. (Repeat 6 times.)
                var effect1 = new Effect(this.GameController,
                        string.Format("Gravehold suffers 3 damage ({0}/6)", (i + 1)),
                        GraveholdResponse);

                // Offered only while some mage holds a gem. The damage option has no such check,
                // so it stays available, and choosing it in all six rounds deals 6 × 3 = 18
                // damage.
                var effect2 = new Effect(this.GameController,
                    string.Format("Any player discards a gem in hand ({0}/6)", (i + 1)),
                    DiscardResponse,
                    () => this.MageControllers.Any(m => m.Hand.PlayerCardControllers.Any(pc => pc.IsGem)));

                var coroutine = this.GameController.ActivateSelectEffect(this, new Effect[] { effect1, effect2 });
                this.GameController.ExhaustCoroutine(coroutine);
                yield return this.GameController.StartCoroutine(coroutine);
            }
        }

        private IEnumerator GraveholdResponse()
        {
            var coroutine = this.GameController.DealDamage(this, this, 3, GraveholdController);
            this.GameController.ExhaustCoroutine(coroutine);
            yield return this.GameController.StartCoroutine(coroutine);
        }

        private IEnumerator DiscardResponse()
        {
            // The filter limits the discard to gem player cards that are currently in a hand,
            // across all mages.
            var coroutine = this.GameController.SelectAndDiscardCards(this, cc => cc.IsPlayerCard && cc.ToPlayerCard().IsGem && cc.IsInHand);
            this.GameController.ExhaustCoroutine(coroutine);
            yield return this.GameController.StartCoroutine(coroutine);
        }
    }
}
