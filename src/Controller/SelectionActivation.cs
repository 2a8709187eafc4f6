/*
 * Generic base for activations where the view picks one item out of a list of controllers. The
 * view calls a GiveInfo overload, either by item or by index, and each overload checks the pick
 * against GetChoices, which subclasses can override to filter. A valid pick sets Selected and
 * HasSelectionBeenMade, and HasSelectionBeenMade also serves as HasViewGivenInfo. DoActivation
 * then writes the subclass's journal entry and deactivates the activation only once a selection
 * exists.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public abstract class SelectionActivation<T> : Activation, ISelectionActivation where T : BaseController
    {
        /// <summary>
        /// Holds the unfiltered list from the constructor; code that must respect subclass
        /// filtering uses GetChoices instead.
        /// </summary>
        protected IEnumerable<T> Choices { get; private set; }
        protected T Selected { get; private set; }
        public bool HasSelectionBeenMade { get; private set; } = false;
        public int? Amount { get; private set; } = null;

        /// <summary>
        /// Counts GetChoices, so the number reflects any subclass filtering rather than the raw
        /// list.
        /// </summary>
        public int NumberOfChoices
        {
            get
            {
                return GetChoices().Count();
            }
        }

        public override bool HasViewGivenInfo => HasSelectionBeenMade;

        public abstract void RecordJournalEntry();

        public SelectionActivation(GameController gameController,
                                   BaseController source,
                                   IEnumerable<MageController> decisionMakers,
                                   IEnumerable<T> choices,
                                   bool isExclusive,
                                   bool isOptional,
                                   int? amount) : base(gameController, source, decisionMakers, false, isExclusive, isOptional)
        {
            Choices = choices;
            Amount = amount;
        }

        public void GiveInfo(T selected)
        {
            // Membership is tested against GetChoices, so an item a subclass filtered out is
            // rejected even though it is in Choices.
            if (GetChoices().Contains(selected))
            {
                Selected = selected;
                HasSelectionBeenMade = true;
            }
            else
            {
                // An optional selection that chose NULL (Dratch)
                if (IsOptional && selected == null)
                {
                    HasSelectionBeenMade = true;
                    return;
                }

                HasSelectionBeenMade = false;
                Selected = null;
                string selectedString = selected == null ? "NULL" : selected.ToString();
                // The message lists the identifiers of the unfiltered Choices.
                Log.Warning("View called " + GetType().Name + "'s GiveInfo() with an invalid choice. It selected \"" + selectedString + "\" out of the choices of [" + Choices.Select(c => c.Identifier).ToCommaList() + "].");
            }
        }

        public void GiveInfo(int selectByIndex)
        {
            List<T> choices = GetChoices().ToList();

            // With three choices, indexes 0 to 2 are accepted and 3 is not. An index of -1 is
            // accepted only on an optional selection and means nothing was picked. With no
            // choices, only -1 on an optional selection passes.
            if (selectByIndex <= choices.Count() - 1 && (selectByIndex >= 0 || (IsOptional && selectByIndex == -1)))
            {
                // Just in case? - SHOULD accomodate for the Dratch
                if (IsOptional && selectByIndex == -1)
                {
                    Selected = null;
                }
                else
                {
                    Selected = choices.ElementAt(selectByIndex);
                }
                HasSelectionBeenMade = true;
            }
            else
            {
                // An invalid index cancels any earlier valid selection, as in the item overload.
                HasSelectionBeenMade = false;
                Selected = null;
                Log.Warning($"View called GiveInfo(int index) with index {selectByIndex} but the index was out of range of choices ({choices.Count() - 1}).");
            }
        }

        protected override string GetWarningOutput()
        {
            if (!HasSelectionBeenMade)
            {
                return GetType().Name + " has not yet been given a valid selected item";
            }

            return null;
        }

        public override IEnumerator DoActivation()
        {
            // The journal entry is written before the selection check, so it is recorded even when
            // no valid selection was made.
            RecordJournalEntry();

            // Without a selection, do not deactivate self
            if (!HasSelectionBeenMade)
            {
                Log.Warning("View has not yet called GiveInfo() with a valid selection from the choices.");
            }
            else
            {
                DeactivateSelf();
            }

            // Yields once so that DoActivation runs as a coroutine like the other activations.
            yield return null;
        }

        public virtual IEnumerable<T> GetChoices()
        {
            return Choices;
        }

        /// <summary>
        /// Gives public read access to the protected Selected.
        /// </summary>
        public T GetSelected()
        {
            return Selected;
        }
    }
}
