/*
 * Asks the decision makers to pick one card from a list for a stated reason. The
 * SelectionActivation base holds the choices and the selection, and this class adds card-specific
 * names, prompt text, a debug string and a journal entry for the picked card. The constructor
 * always passes true for exclusivity.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.AeonsEnd.Engine.Controller;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class SelectCardActivation : SelectionActivation<CardController>
    {
        public IEnumerable<CardController> CardChoices => Choices;
        public CardController SelectedCard => Selected;
        public SelectCardReason SelectCardReason { get; private set; }

        /// <summary>
        /// ToString includes SelectedCard, so this identifier changes once a selection is made.
        /// </summary>
        public override string InstanceIdentifier => ToString();

        public SelectCardActivation(GameController gameController,
                                    BaseController source,
                                    IEnumerable<MageController> decisionMakers,
                                    IEnumerable<CardController> cardControllerChoices,
                                    SelectCardReason reason,
                                    bool isOptional,
                                    int? amount = null) : base(gameController, source, decisionMakers, cardControllerChoices, true, isOptional, amount)
        {
            SelectCardReason = reason;
        }

        public override string ToFriendlyString()
        {
            string text = "";
            // A reason without a case, or NemesisUnique for any nemesis other than the one
            // identified as PrinceOfGluttons, returns a warning string at once, without the
            // choices list.
            switch (SelectCardReason)
            {
                case SelectCardReason.DestroyCard:
                    text = "Select a card to destroy...";
                    break;
                case SelectCardReason.DiscardCard:
                    text = "Select a card to discard...";
                    break;
                case SelectCardReason.MoveCardToHand:
                    text = "Select a card to move to hand...";
                    break;
                case SelectCardReason.ShuffleIntoDeck:
                    text = "Select a card to shuffle into its deck...";
                    break;
                case SelectCardReason.ReturnToDeck:
                    text = "Select a card to return to its deck...";
                    break;
                case SelectCardReason.GainCard:
                    text = "Select a card to gain...";
                    break;
                case SelectCardReason.NemesisUnique:
                    if (NemesisController.Identifier == "PrinceOfGluttons")
                    {
                        text = "Select a card to devour...";
                    }
                    else
                    {
                        return "WARNING: Unhandled NemesisUnique for SelectCardActivation for " + NemesisController.Title;
                    }

                    break;
                default:
                    return "WARNING: Incoming SelectCardActivation has unhandled CardsActivationReason: " + SelectCardReason.ToString();
            }

            // The title of every choice is appended, joined by ToCommaList, inside "[Choices:
            // ...]".
            text += " [Choices: " + CardChoices.Select(c => c.Title).ToCommaList() + "]";
            if (HasSelectionBeenMade)
            {
                // When an optional selection chose nothing, SelectedCard is null and the text
                // shows "nothing".
                string selectedCard = SelectedCard != null ? SelectedCard.Title : "nothing";
                text += " [Selected: " + selectedCard + "]";
            }

            return text;
        }


        public override string ToString()
        {
            // Each choice appears as Identifier-InstanceIdentifier, so several copies of one card
            // can be told apart.
            return $"[{GetType().Name}: CardChoices={CardChoices.Select(c => c.Identifier + "-" + c.InstanceIdentifier).ToCommaList()}, SelectedCard={SelectedCard}, SelectCardReason={SelectCardReason}]";
        }

        public override void RecordJournalEntry()
        {
            // The null-conditional means an optional pick of nothing records a null card.
            RecordUseActivationJournalEntry(card: SelectedCard?.Card);
        }
    }
}
