/*
 * Presents a choice among breaches for a stated reason and relies on the generic selection
 * activation to do the choosing. BreachChoices and SelectedBreach expose the base Choices and
 * Selected under breach names. The reason decides the prompt text, and RecordJournalEntry logs
 * whichever breach was chosen.
 */
using Handelabra;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class SelectBreachActivation : SelectionActivation<BreachController>
    {
        #region Properties
        public IEnumerable<BreachController> BreachChoices
        {
            get
            {
                return Choices;
            }
        }

        public BreachController SelectedBreach
        {
            get
            {
                return Selected;
            }
        }

        public SelectBreachReason SelectBreachReason { get; private set; }

        public override string InstanceIdentifier
        {
            get
            {
                // A constant, so every breach selection shares one identifier whatever its choices
                // or reason.
                return "SelectBreach-";
            }
        }
        #endregion

        #region Constructors

        public SelectBreachActivation(GameController gameController, BaseController source, IEnumerable<MageController> decisionMakers, IEnumerable<BreachController> choices, SelectBreachReason reason, bool isOptional = false)
            : base(gameController, source, decisionMakers, choices, true, isOptional, null)
        {
            // Only affects the prompt text; the choosing itself is left to the base class.
            SelectBreachReason = reason;
        }

        #endregion

        #region Methods

        public override string ToFriendlyString()
        {
            string phrase = "";
            // Only prep, destroy and focus have prompts. Any other reason returns a warning string
            // at once, without the choice list or the selection.
            switch (SelectBreachReason)
            {
                
                case SelectBreachReason.PrepSpell:
                    phrase = "Select a breach to prep a spell to...";
                    break;
                case SelectBreachReason.DestroyBreach:
                    phrase = "Select a breach to destroy...";
                    break;
                case SelectBreachReason.FocusBreach:
                    phrase = "Select a breach to focus...";
                    break;
                default:
                    return "WARNING: Incoming SelectBreachActivation has unhandled SelectBreachReason: " + SelectBreachReason.ToString();
            }
            // Choice names are appended directly after the prompt text.
            phrase += BreachChoices.Select(b => b.ToFriendlyString()).ToCommaList();
            if (HasSelectionBeenMade)
            {
                // A selection can be made with no breach chosen; the prompt then shows "nothing".
                string breachName = SelectedBreach != null ? SelectedBreach.Title : "nothing";
                phrase += " [Selected " + breachName + "]";
            }
            return phrase;
        }
        
        public override void RecordJournalEntry()
        {
            // With no breach selected, a null breach is recorded.
            RecordUseActivationJournalEntry(breach: SelectedBreach?.Breach);
        }
        #endregion
    }
}
