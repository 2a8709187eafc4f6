/*
 * Blight Lord card with an 8 aether discard cost and a power effect in which one chosen mage
 * discards 3 cards from hand and then gains 3 tainted jades in hand. The candidate list is built
 * first, then one mage is selected and made to discard, and the stored selection decides who
 * receives the jades.
 */
using System.Collections;
using Handelabra.AeonsEnd.Engine.Model;
using System.Linq;
using System.Collections.Generic;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class GlitteringDoomCardController : BlightLordNemesisCardController
    {
        public GlitteringDoomCardController(GameController gameController, NemesisCard nemesisCard)
            : base(gameController, nemesisCard)
        {
        }

        public override bool CanResolveToDiscardEffect(MageController mageResolvingEffect)
        {
            return mageResolvingEffect.AetherUnrestricted >= 8;
        }

        public override IEnumerator ToDiscardEffect(MageController mageResolvingEffect)
        {
            // spend 8 aether exhausting/discarding power cards
            var spendAetherAction = this.GameController.SpendAether(this, mageResolvingEffect, 8, AetherType.DiscardPowerCard.ToEnumerable());

            var coroutine = this.GameController.DoAction(spendAetherAction);
            this.GameController.ExhaustCoroutine(coroutine);
            yield return this.GameController.StartCoroutine(coroutine);
        }

        public override IEnumerator PowerEffect()
        {
            // Any player discards 3 cards in hand.
            // That player gains 3 tainted jades in hand.
            var mages = (from m in this.MageControllers
                         where m.Hand.NumberOfCards >= 3
                         select m).ToList();

            if (!mages.Any())
            {
                // When no hand reaches 3 cards, candidates come instead from
                // GetMageWithMostOrLeast by card count, counting only cards whose owner location
                // is a hand.
                mages = this.GameController.GetMageWithMostOrLeast(TurnTakerWithMostReason.Cards, true, cc => cc.OwnerLocationController.IsHand).ToList();
            }

            var storedResults = new List<SelectTurnTakerActivation>();
            
            // The final argument is 1, and storedResults records the chosen mage for the jade
            // step.
            var coroutine = this.GameController.SelectTurnTakersAndDoAction(this, mages.Cast<TurnTakerController>().ToList(), tt => this.GameController.SelectAndDiscardCardsFromHand(this, tt.ToMage(), null, 3, null, false), SelectTurnTakerReason.DiscardCards, storedResults, 1);
            this.GameController.ExhaustCoroutine(coroutine);
            yield return this.GameController.StartCoroutine(coroutine);

            MageController mage = this.GetSelectedMage(storedResults);

            // Jades are given only when a mage was recorded as selected.
            if (mage != null)
            {
                coroutine = this.BlightLord.GainTaintedJades(3, 
                                                             mage,
                                                             tt => tt.ToMage().Hand);
                this.GameController.ExhaustCoroutine(coroutine);
                yield return this.GameController.StartCoroutine(coroutine);
            }
        }
    }
}
