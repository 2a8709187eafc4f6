using System;
using System.Collections;
using System.Collections.Generic;
using Handelabra.AeonsEnd.Engine.Model;
using System.Linq;
using Handelabra.AeonsEnd.Engine.Controller;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class WaywardOneNemesisController : NemesisController
    {
        #region CONSTRUCTORS

        public WaywardOneNemesisController(GameController gameController, Nemesis nemesis)
            : base(gameController, nemesis)
        {
            AddToAskList(AskType.SetDamageAmount);
            // The nemesis starts at alignment 1; a non-zero token count is taken as an alignment
            // already set and kept.
            if (Nemesis.Tokens == 0)
            {
                Nemesis.AdjustTokens(1);
            }
        }

        #endregion CONSTRUCTORS

        /// <summary>
        /// The current Alignment, kept as the nemesis tokens.
        /// </summary>
        public int? Alignment
        {
            get
            {
                return Nemesis.Tokens;
            }
        }

        /// <summary>
        /// Perform the Nemesis Unique Action, rotating the current Alignment counter-clockwise if there is no given value.
        /// </summary>
        /// <param name="numberForAction"></param>
        /// <returns></returns>
        public override IEnumerator PerformNemesisUniqueAction(int? numberForAction = null)
        {
            int? alignmentAdvance = null;
            // With no value given, the alignment steps 1→2→3→4→1; from 4 the advance is -3, which
            // brings the tokens back to 1.
            if (numberForAction == null)
            {
                // Rotate the alignment counter-clockwise
                int newAlignment = Alignment.Value + 1;
                if (newAlignment > 4)
                {
                    newAlignment -= 4;
                }

                alignmentAdvance = newAlignment - Alignment.Value;
            }
            else
            {
                // Only alignments 1 to 4 are accepted; setting 3 from alignment 1 adjusts the
                // tokens by +2.
                if (numberForAction > 0 && numberForAction < 5)
				{
                    alignmentAdvance = numberForAction - Alignment.Value;
                }
                else
				{
                    Log.Warning("Attempted to set an impossible alignment");
				}
            }

            // If a new alignment change was created, that means there was no problem in deducing the desired change, so 
            // adjust the tokens according to the counterclockwise Alignment implicit rule.
            if (alignmentAdvance != null)
            {
                IEnumerator coroutine = GameController.AdjustNemesisTokens(this, alignmentAdvance.Value);
                GameController.ExhaustCoroutine(coroutine);
                yield return GameController.StartCoroutine(coroutine);
            }
        }

        #region OVERRIDES

        /// <summary>
        /// The Wayward One's ability is implied behavior - the actual function of his ability is fulfilled in this function
        /// and the remaining two AddTriggers function (Properties listed in his description), the other half of the function.
        /// </summary>
        /// <param name="damageAmount"></param>
        /// <param name="spellToCast"></param>
        /// <param name="target"></param>
        /// <returns></returns>
        public override int? AskForSetDamageAmount(int? damageAmount = null, SpellPlayerCardController spellToCast = null, DamageTargetController target = null)
        {
	        // Only spell damage is changed; returning null leaves the amount as it was for
	        // anything else.
	        if (spellToCast != null && !this.IsSpellAligned(spellToCast, target))
            {
                return this.GetMisalignedDamageAmount(damageAmount.Value);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// A spell is aligned when the target has no alignment, or when one of the spell's breaches matches the target's alignment.
        /// </summary>
        /// <param name="spell"></param>
        /// <param name="target"></param>
        /// <returns></returns>
        public bool IsSpellAligned(SpellPlayerCardController spell, DamageTargetController target)
        {
            List<BreachController> breaches = spell.OwnerBreachControllers;
            int? targetAlignment = null;
            // Only the nemesis itself and its own cards have an alignment; any other target has
            // none and is always aligned.
            if (target == this)
            {
                targetAlignment = (target as WaywardOneNemesisController).Alignment;
            }
            else if (target is WaywardOneNemesisCardController)
            {
                targetAlignment = (target as WaywardOneNemesisCardController).Alignment;
            }

            // A spell prepped in several breaches is aligned if any of them matches the target's
            // alignment number.
            return targetAlignment == null || breaches.Any(b => b.Number == targetAlignment);
        }

        public override void AddTriggers()
        {
            // Low priority lets other adjustments run first, so the halving uses the amount after
            // them.
            AddTrigger<DealDamageAction>(dd => dd.SourceSpellController != null && !this.IsSpellAligned(dd.SourceSpellController, dd.DamageTarget),
                                         dd => this.MisalignmentResponse(dd), TriggerTiming.Before, TriggerPriority.Low);
        }

        public IEnumerator MisalignmentResponse(DealDamageAction dd)
        {
            int misalignedDamageAmount = this.GetMisalignedDamageAmount(dd.Amount);
            GameAction adjustDamageAction = this.GameController.AdjustDamageAmount(this, dd, misalignedDamageAmount, true);

            IEnumerator adjustDamageCoroutine = GameController.DoAction(adjustDamageAction);
            GameController.ExhaustCoroutine(adjustDamageCoroutine);
            yield return GameController.StartCoroutine(adjustDamageCoroutine);
        }

        private int GetMisalignedDamageAmount(int damageAmount)
        {
            // Halving rounds up: 5 damage becomes 3, 4 stays at 2, and 1 stays 1.
            int misalignedDamageAmount = (damageAmount / 2) + (damageAmount % 2);

            // On special (upgraded) level of the Nemesis, misaligned spells only do 1 damage, rather than half-rounded up.
            if (IncreasedDifficulty)
            {
                // On increased difficulty any misaligned spell deals 1 damage, even a spell whose
                // halved amount would be 0.
                misalignedDamageAmount = 1;
            }

            return misalignedDamageAmount;
        }

        /// <summary>
        /// WaywardOneNemesis's Unleash - rotate the Alignment of the Wayward One.
        /// Then the players either discard a prepped spell that is aligned, if any mage has one,
        /// or Gravehold suffers 3 damage.
        /// </summary>
        /// <returns></returns>
        public override IEnumerator Unleash()
        {
            // Unleash rotates first so that the aligned-spell check below uses the new alignment.
            GameAction setAlignmentAction = this.GameController.NemesisUniqueAction(this);
            IEnumerator setAlignmentCoroutine = GameController.DoAction(setAlignmentAction);
            this.GameController.ExhaustCoroutine(setAlignmentCoroutine);
            yield return this.GameController.StartCoroutine(setAlignmentCoroutine);

            // If any mage has an aligned spell available to discard, suggest that.
            Func<IEnumerator> discardAlignedSpellResponse = () => DiscardSpellResponse();
            Func<IEnumerator> damageResponse = () => this.GameController.DealDamage(this, this, 3, this.GraveholdController);
            // The discard option is only available while some mage has a prepped spell aligned
            // with the nemesis; otherwise only the damage can be picked.
            Func<bool> discardAlignedSpellValidation = () => this.MageControllers.Any(m => m.PreppedSpellPlayerCardControllers.Any(s => this.IsSpellAligned(s, this)));

            Effect discardAlignedSpell = new Effect(base.GameController, "Discard an aligned spell", discardAlignedSpellResponse, discardAlignedSpellValidation);
            Effect damageResponseEffect = new Effect(base.GameController, "Gravehold suffers 3 damage", damageResponse);
            IEnumerator effectCoroutine = GameController.ActivateSelectEffect(this, new Effect[] { discardAlignedSpell, damageResponseEffect });
            GameController.ExhaustCoroutine(effectCoroutine);
            yield return GameController.StartCoroutine(effectCoroutine);
        }

        private IEnumerator DiscardSpellResponse()
        {
            // Select a spell across all mages that matches the alignment of the Wayward One currently.
            var spellCards = this.MageControllers.SelectMany(m => m.PreppedSpellPlayerCardControllers.Where(s => this.IsSpellAligned(s, this)));
            PlayerCardController selectedSpell;

            // Check if there are multiple cards to select from first.
            if (spellCards.Count() > 1)
            {
                List<SelectCardActivation> storedResults = new List<SelectCardActivation>();
                IEnumerator discardCoroutine = base.GameController.ActivateSelectCard(this, storedResults, spellCards,
                    SelectCardReason.DiscardCard);
                GameController.ExhaustCoroutine(discardCoroutine);
                yield return GameController.StartCoroutine(discardCoroutine);
                selectedSpell = GetSelectedCard(storedResults) as PlayerCardController;
            }
            else
			{
                selectedSpell = spellCards.FirstOrDefault();
			}

            // Discard the selected spell.
            IEnumerator coroutine = base.GameController.DiscardCard(this, selectedSpell);
            GameController.ExhaustCoroutine(coroutine);
            yield return GameController.StartCoroutine(coroutine);
        }
        #endregion OVERRIDES
    }
}
