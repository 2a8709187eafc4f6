/*
 * A nemesis card that takes at most 1 damage per hit and, in its persistent effect, hits a chosen
 * mage for damage equal to its own current life. A trigger adjusts damage aimed at this card
 * before it resolves, and the SetDamageAmount answer gives damage previews the same cap.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class CauterizerCardController : NemesisCardController
    {
        public CauterizerCardController(GameController gameController, NemesisCard nemesisCard)
            : base(gameController, nemesisCard)
        {
            // Joining this ask list lets AskForSetDamageAmount shape the damage amounts the game
            // previews.
            AddToAskList(AskType.SetDamageAmount);
        }

        public override void AddTriggers()
        {
            base.AddTriggers();

            // Fires only for adjustable damage aimed at this card that is positive now or in the
            // source spell's preview, so zero-damage hits are left alone.
            this.AddTrigger<DealDamageAction>((DealDamageAction dd) => dd.CanAmountBeAdjusted && dd.DamageTarget.IsNemesisCard && dd.DamageTarget.ToNemesisCard() == this
                && (dd.Amount > 0 || GameController.GetDamageAmountPreview(default(int?), dd.SourceSpellController, null, dd.SourceCastSpellAction?.SourceCastSpellActivation, true, true).GetValueOrDefault() > 0),
                (DealDamageAction dd) => GameController.DoAction(GameController.AdjustDamageAmount(this, dd, 1, true), true, true),
                TriggerTiming.Before,
                TriggerPriority.Standard,
                false);
        }

        public override IEnumerator PersistentEffect()
        {
            // Damage equals this card's current life, so a card at 5 life deals 5 to the chosen
            // mage.
            var coroutine = GameController.SelectTargetAndDealDamage(this, this, Life.Value, (DamageTargetController dt) => dt.IsMage, SelectTargetReason.PlayerToSufferDamage);
            GameController.ExhaustCoroutine(coroutine);
            yield return GameController.StartCoroutine(coroutine);

            coroutine = base.PersistentEffect();
            GameController.ExhaustCoroutine(coroutine);
            yield return GameController.StartCoroutine(coroutine);
        }

        public override int? AskForSetDamageAmount(int? damageAmount = default(int?), SpellPlayerCardController spellToCast = null, DamageTargetController target = null)
        {
            // A previewed 4 against this card becomes 1, while a null or a 1 falls through, so
            // other previews stay unchanged.
            if (target == this && damageAmount > 1)
            {
                return 1;
            }

            return null;
        }
    }
}
