/*
 * Asks the decision makers to pick a turn taker, called a mage in the prompts, for a stated
 * reason. An optional amount is used only to build the prompt text. Choice handling, validation
 * and deactivation come from SelectionActivation, and this class adds the reason, readable names,
 * prompts and a journal entry for the selected turn taker.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class SelectTurnTakerActivation : SelectionActivation<TurnTakerController>
    {
        public IEnumerable<TurnTakerController> TurnTakerChoices => Choices;
        public TurnTakerController SelectedTurnTaker => Selected;
        public SelectTurnTakerReason SelectTurnTakerReason { get; private set; }
        /// <summary>
        /// Every instance shares this same constant.
        /// </summary>
        public override string InstanceIdentifier => "SelectTurnTaker-";

        public SelectTurnTakerActivation(GameController gameController,
            BaseController source,
            IEnumerable<MageController> decisionMakers,
            IEnumerable<TurnTakerController> turnTakerControllerChoices,
            SelectTurnTakerReason reason,
            bool isOptional,
            int? amount) : base(gameController, source, decisionMakers, turnTakerControllerChoices, true, isOptional, amount)
        {
            SelectTurnTakerReason = reason;
        }

        public override string ToFriendlyString()
        {
            // The trailing space keeps the wording even. An Amount of 3 gives "Select mage to gain
            // 3 life...", and no Amount gives "Select mage to gain life...".
            string amountString = Amount != null ? String.Format("{0} ", Amount.Value) : "";
            switch (SelectTurnTakerReason)
            {
                case SelectTurnTakerReason.GainLife:
                    return "Select mage to gain " + amountString + "life...";
                case SelectTurnTakerReason.GainCharges:
                    return "Select mage to gain " + amountString + "charge(s)...";
                case SelectTurnTakerReason.GainCard:
                    return "Select mage to gain " + amountString + "card(s)...";
                case SelectTurnTakerReason.SufferDamage:
                    return "Select mage to suffer " + amountString + "damage...";
                case SelectTurnTakerReason.DiscardCards:
                    return "Select mage to discard " + amountString + "card(s)...";
                case SelectTurnTakerReason.DestroyCards:
                    return "Select mage to destroy " + amountString + "card(s)...";
                // The MostOpenedBreaches and WildTurnOrderCard prompts leave Amount out.
                case SelectTurnTakerReason.MostOpenedBreaches:
                    return "Select mage with the most opened breaches...";
                case SelectTurnTakerReason.DrawCards:
                    return "Select mage to draw " + amountString + "card(s)...";
                case SelectTurnTakerReason.WildTurnOrderCard:
                    return "Select a mage to take a turn now...";
                case SelectTurnTakerReason.NemesisUnique:
                    // Only the nemesis identified as CrookedMask has wording here; any other
                    // nemesis gets a warning string.
                    if (NemesisController.Identifier == "CrookedMask")
                    {
                        return "Select mage to gain " + amountString + "Corruption(s)...";
                    }
                    return "WARNING: Unhandled NemesisUnique for SelectTurnTakerActivation for " + NemesisController.Title;
                default:
                    return "WARNING: Incoming SelectTurnTakerActivation has unhandled SelectTurnTakerReason: " + SelectTurnTakerReason.ToString();
            }
        }

        public override string ToString()
        {

            return $"[{GetType().Name}: TurnTakerChoices={TurnTakerChoices.ToCommaList()}, SelectedTurnTaker={SelectedTurnTaker}, SelectTurnTakerReason={SelectTurnTakerReason}]";
        }

        public override void RecordJournalEntry()
        {
            // The null-conditional means an optional pick of nothing records a null turn taker.
            RecordUseActivationJournalEntry(turnTaker: SelectedTurnTaker?.TurnTaker);
        }
    }
}
