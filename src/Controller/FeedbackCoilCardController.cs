/*
 * Implements a Wayward One power card that a mage can discard by spending 7 unrestricted aether.
 * When its power resolves, it finds the mage with the most prepped spells not aligned with the
 * nemesis. If mages tie, one of them is chosen. That mage suffers 3 damage and then discards 2
 * cards from hand. Alignment is checked through the base class's IsSpellAligned.
 */
using System;
using System.Collections.Generic;
using Handelabra.AeonsEnd.Engine.Model;
using System.Collections;
using System.Linq;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class FeedbackCoilCardController : WaywardOneNemesisCardController
    {

        public FeedbackCoilCardController(GameController gameController, NemesisCard nemesisCard) 
            : base(gameController, nemesisCard)
        {
        }

        public override bool CanResolveToDiscardEffect(MageController mageResolvingEffect)
        {
            return mageResolvingEffect.AetherUnrestricted >= 7;
        }

        public override IEnumerator ToDiscardEffect(MageController mageResolvingEffect)
        {
            var gameAction = GameController.SpendAether(this,
                mageResolvingEffect,
                7,
                AetherType.DiscardPowerCard.ToEnumerable());
            var coroutine = GameController.DoAction(gameAction, true, true);
            GameController.ExhaustCoroutine(coroutine);
            yield return GameController.StartCoroutine(coroutine);
        }


        public override IEnumerator PowerEffect()
        {
            // This counts only prepped spells that are unaligned. For example, a mage with 3
            // prepped spells, 2 of them aligned, counts as 1.
            IEnumerable<MageController> mages = GameController.GetMageWithMostOrLeast(
                TurnTakerWithMostReason.PreppedSpells,
                true,
                c => c.IsPlayerCard && c.ToPlayerCard().IsSpell && !IsSpellAligned(c.ToPlayerCard().ToSpell(), WaywardOne));
            MageController mageWithMost;

            // A tie, such as two mages each with 2 unaligned spells, needs a selection. With one
            // mage no prompt is shown, and with no mages the result is null.
            if (mages.Count() > 1)
            {
                List<SelectTurnTakerActivation> storedResults = new List<SelectTurnTakerActivation>();
                IEnumerator coroutine = GameController.ActivateSelectTurnTaker(this,
                    storedResults,
                    mages,
                    SelectTurnTakerReason.SufferDamage,
                    null,
                    false,
                    3);
                GameController.ExhaustCoroutine(coroutine);
                yield return GameController.StartCoroutine(coroutine);
                mageWithMost = GetSelectedMage(storedResults);
            }
            else
            {
                mageWithMost = mages.FirstOrDefault();
            }

            // A null result, when no mage qualifies, skips both the damage and the discard.
            if (mageWithMost != null)
            {
                var coroutine = GameController.DealDamage(
                    this,
                    this,
                    3,
                    mageWithMost
                );
                GameController.ExhaustCoroutine(coroutine);
                yield return GameController.StartCoroutine(coroutine);

                // The predicate keeps only cards in the chosen mage's hand, so the discard cannot
                // take cards from another mage.
                coroutine = GameController.SelectAndDiscardCards(
                    this,
                    c => c.OwnerLocationController == mageWithMost.Hand,
                    null,
                    2
                );
                GameController.ExhaustCoroutine(coroutine);
                yield return GameController.StartCoroutine(coroutine);
            }
        }
    }
}
