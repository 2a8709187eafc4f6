/*
 * Asks the decision makers to pick a target to receive a fixed amount of damage, from a list that
 * can be narrowed to a required subset. GetChoices decides between the full list and
 * RequiredTargetChoices, and every base step that validates or counts the choice goes through it.
 * GetDamageAmountPreview lets the view show the damage a given target would take.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class SelectTargetActivation : SelectionActivation<DamageTargetController>
    {
        public IDamageSource DamageSource { get; private set; }
        /// <summary>
        /// Nullable, though the constructor always assigns it from a plain int.
        /// </summary>
        public int? DamageAmount { get; private set; }

        public IEnumerable<DamageTargetController> TargetChoices => GetChoices();
        
        public DamageTargetController SelectedTarget => Selected;
        public SelectTargetReason SelectTargetReason { get; private set; }

        /// <summary>
        /// Every instance shares this same constant.
        /// </summary>
        public override string InstanceIdentifier => "SelectTarget-";

        public List<DamageTargetController> RequiredTargetChoices { get; private set; }

        public SelectTargetActivation(GameController gameController,
                                      BaseController source,
                                      IEnumerable<MageController> decisionMakers,
                                      IDamageSource damageSource,
                                      int damageAmount,
                                      IEnumerable<DamageTargetController> targetChoices,
                                      SelectTargetReason reason,
                                      bool isOptional,
                                      List<DamageTargetController> requiredTargetChoices
                                      ) : base(gameController, source, decisionMakers, targetChoices, true, isOptional, null)
        {
            DamageSource = damageSource;
            DamageAmount = damageAmount;
            SelectTargetReason = reason;
            RequiredTargetChoices = requiredTargetChoices;
        }

        public override string ToFriendlyString()
        {
            switch (SelectTargetReason)
            {
                case SelectTargetReason.PlayerToSufferDamage:
                    return $"Select a player to suffer {DamageAmount} damage.";

                case SelectTargetReason.PlayerDealingDamage:
                    return $"Select a target to suffer {DamageAmount} damage.";

                default:
                    return "WARNING: Incoming SelectCardActivation has unhandled CardsActivationReason: " + SelectTargetReason.ToString();
            }
        }

        public override string ToString()
        {
            return $"[{GetType().Name}: DamageSource={DamageSource}, DamageAmount={DamageAmount}, TargetChoices={TargetChoices.ToCommaList()}, SelectedTarget={SelectedTarget}, SelectTargetReason={SelectTargetReason} ]";
        }

        public int? GetDamageAmountPreview(DamageTargetController target, bool assumeMaximumPossible = true)
        {
            // Forwards only the amount, the target and assumeMaximumPossible; DamageSource is not
            // passed, and the other arguments are null or false.
            return GameController.GetDamageAmountPreview(DamageAmount, null, target, null, false, assumeMaximumPossible);
        }

        public override void RecordJournalEntry()
        {
            // The null-conditional means an optional pick of nothing records a null target.
            RecordUseActivationJournalEntry(damageTarget: SelectedTarget?.DamageTarget, amount: Amount);
        }

        /*
         * Dratch is optional, we are required to select him if he is available.
         */
        public override IEnumerable<DamageTargetController> GetChoices()
        {
            // The required list takes over only when it has at least one entry that is either not
            // a card controller or a card controller currently in play. A required list holding
            // only out-of-play cards falls back to all Choices.
            if (RequiredTargetChoices == null || !RequiredTargetChoices.Any(dt => !dt.IsCardController || ((dt as CardController).IsInPlay)))
                return Choices;
            else
                return RequiredTargetChoices;
        }
    }
}
