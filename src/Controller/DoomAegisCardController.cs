/*
 * Card whose discard cost spends 7 aether from power cards and whose power effect hits the mage
 * with the most charges for 4 damage and then strips that mage's charges. The target selection
 * records its result in a list, which the second step reads to know whose charges to adjust.
 */
using System;
using System.Collections;
using Handelabra.AeonsEnd.Engine.Model;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class DoomAegisCardController : NemesisCardController
    {
        public DoomAegisCardController(GameController gameController, NemesisCard nemesisCard)
            : base(gameController, nemesisCard)
        {
        }

        public override bool CanResolveToDiscardEffect(MageController mageResolvingEffect)
        {
            // Kept equal to the 7 spent in ToDiscardEffect so the check and the cost agree.
            return mageResolvingEffect.AetherUnrestricted >= 7;
        }

        public override IEnumerator ToDiscardEffect(MageController mageResolvingEffect)
        {
            // spend 7 aether exhausting/discarding power cards
            var spendAetherAction = this.GameController.SpendAether(this, mageResolvingEffect, 7, AetherType.DiscardPowerCard.ToEnumerable());

            var coroutine = this.GameController.DoAction(spendAetherAction);
            this.GameController.ExhaustCoroutine(coroutine);
            yield return this.GameController.StartCoroutine(coroutine);
        }

        public override IEnumerator PowerEffect()
        {
            // Choose the player with the most charges. That player suffers 4 damage and loses all charges.
            var magesWithMostCharges = this.GameController.GetMageWithMostOrLeast(TurnTakerWithMostReason.Charges);

            var storedResults = new List<SelectTargetActivation>();

            var coroutine = this.GameController.SelectTargetAndDealDamage(this,
                                                                          this,
                                                                          4,
                                                                          dt => magesWithMostCharges.Contains(dt),
                                                                          SelectTargetReason.PlayerToSufferDamage,
                                                                          storedResults);
            this.GameController.ExhaustCoroutine(coroutine);
            yield return this.GameController.StartCoroutine(coroutine);

            // If nothing was selected, the list is empty or holds a null target, and the charge
            // step is skipped.
            var selectTargetActivation = storedResults.FirstOrDefault();

            if (selectTargetActivation != null && selectTargetActivation.SelectedTarget != null)
            {
                var mageController = selectTargetActivation.SelectedTarget as MageController;

                // lose all charges
                var adjustChargesAction = this.GameController.AdjustCharges(this, mageController, -mageController.Charges, true);

                coroutine = this.GameController.DoAction(adjustChargesAction);
                this.GameController.ExhaustCoroutine(coroutine);
                yield return this.GameController.StartCoroutine(coroutine);
            }
        }
    }
}
