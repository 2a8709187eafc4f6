/*
 * Nemesis card whose discard cost makes the resolving mage discard three cards from hand, and
 * whose power effect deals 4 damage to a chosen mage.
 */
using System.Collections;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class WovenSkyCardController : NemesisCardController
    {
        public WovenSkyCardController(GameController gameController, NemesisCard nemesisCard)
            : base(gameController, nemesisCard)
        {
        }

        public override bool CanResolveToDiscardEffect(MageController mageResolvingEffect)
        {
            // Kept equal to the 3 cards discarded below; a mage with 2 cards in hand fails the
            // check.
            return mageResolvingEffect.Hand.NumberOfCards >= 3;
        }

        public override IEnumerator ToDiscardEffect(MageController mageResolvingEffect)
        {
            // discard three cards; the cost is not optional, so no Continue lets the mage stop early
            var coroutine = this.GameController.ActivateDiscardCardsFromHand(this, mageResolvingEffect, 3, null, false);
            this.GameController.ExhaustCoroutine(coroutine);
            yield return this.GameController.StartCoroutine(coroutine);
        }

        public override IEnumerator PowerEffect()
        {
            // The filter admits only mages as targets, and this card is the source of the 4
            // damage.
            var coroutine = this.GameController.SelectTargetAndDealDamage(this,
                                                                          this,
                                                                          4,
                                                                          dt => dt.IsMage);

            this.GameController.ExhaustCoroutine(coroutine);
            yield return this.GameController.StartCoroutine(coroutine);
        }
    }
}
