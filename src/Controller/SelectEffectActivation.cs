/*
 * Offers a list of effects, each with an optional Criteria check. Once one is selected, it runs
 * the base activation and then the chosen effect's own Method coroutine. Choices whose criteria
 * fail are hidden, and because GetChoices is overridden, GiveInfo and NumberOfChoices in the base
 * see only the filtered list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class SelectEffectActivation : SelectionActivation<Effect>
    {
        public IEnumerable<Effect> EffectChoices
        {
            get
            {
                // An effect with no Criteria always counts as valid. If every effect fails its
                // criteria, the full list is offered instead of an empty one. With three effects
                // where two fail, one is offered; with all three failing, all three are offered.
                IEnumerable<Effect> validChoices = Choices.Where(e => e.Criteria == null || e.Criteria());
                if (!validChoices.Any())
                {
                    return Choices;
                }

                return validChoices;
            }
        }
        public Effect SelectedEffect => Selected;
        public IEnumerable<CardController> AssociatedCards { get; private set; }

        public override string InstanceIdentifier => "SelectEffect-" + DecisionMakers?.Select(m => m.Identifier).ToCommaList();

        /// <summary>
        /// Passes isOptional as false and no amount, so a selection is required.
        /// </summary>
        public SelectEffectActivation(GameController gameController, BaseController source, IEnumerable<MageController> decisionMakers, IEnumerable<Effect> choices, IEnumerable<CardController> associatedCards = null) : base(gameController, source, decisionMakers, choices, true, false, null)
        {
            AssociatedCards = associatedCards;
        }

        public override IEnumerator DoActivation()
        {
            // Without a selected effect, neither the base activation (journal entry and
            // deactivation) nor any effect runs.
            if (SelectedEffect != null)
            {
                IEnumerator routine = base.DoActivation();
                GameController.ExhaustCoroutine(routine);
                yield return GameController.StartCoroutine(routine);

                // this can't be called from base.DoActivation because the Method would be called by the assigned card controller (or whoever else set up this Effect)
                routine = SelectedEffect.Method();

                GameController.ExhaustCoroutine(routine);
                yield return GameController.StartCoroutine(routine);
            }
            else
            {
                Log.Warning("View called " + GetType().Name + " called Proceed() without having given a valid SelectedEffect via GiveInfo().");
            }
        }

        public override string ToFriendlyString()
        {
            return "Select between " + EffectChoices.Select(e => e.Description).ToCommaList(lastSeparator: true, surround: (s) => "\"" + s + "\"");
        }

        public override IEnumerable<Effect> GetChoices()
        {
            return EffectChoices;
        }

        public override void RecordJournalEntry()
        {
            // Records the position in the filtered EffectChoices, which can differ from the
            // position in the list given to the constructor.
            RecordUseActivationJournalEntry(effectIndex: EffectChoices.IndexOf(SelectedEffect));
        }
    }
}
