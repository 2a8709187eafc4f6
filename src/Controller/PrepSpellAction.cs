/*
 * Preps a spell card into one or more breaches for a mage. The first breach given is the main
 * destination, and any others are passed to MoveCard as extra recipients. If the spell needs more
 * breaches than were supplied, the player must pick one adjacent to the first, and that pick is
 * appended. After the move, the spell's in-play triggers are added, its Prep effect runs and a
 * journal entry is written. Every step is awaited in order, so Prep sees the card already placed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.AeonsEnd.Engine.Controller;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class PrepSpellAction : GameAction
    {
        public MageController MagePreppingSpell { get; protected set; }
        public SpellPlayerCardController SpellBeingPrepped { get; protected set; }
        /// <summary>
        /// Holds the constructor's destinationBreach at index 0, followed by any additional
        /// breaches in the order given.
        /// </summary>
        public List<BreachController> DestinationBreaches { get; protected set; }

        public override bool ShouldUseCoroutines => true;

        public PrepSpellAction(GameController gameController, BaseController source, MageController magePreppingSpell, SpellPlayerCardController spellBeingPrepped, BreachController destinationBreach, List<BreachController> additionalBreaches = null) : base(gameController, source)
        {
            this.MagePreppingSpell = magePreppingSpell;
            this.SpellBeingPrepped = spellBeingPrepped;

            this.DestinationBreaches = new List<BreachController>();
            this.DestinationBreaches.Add(destinationBreach);
            if (additionalBreaches != null)
            {
                this.DestinationBreaches.AddRange(additionalBreaches);
            }
        }

        public override IEnumerator DoActionUsingCoroutines()
        {
            List<LocationController> extraRecipients = null;

            // When the spell needs more breaches than were supplied, one adjacent breach is
            // chosen; a spell needing 2 with 1 supplied triggers one selection.
            if (SpellBeingPrepped.NumberOfBreachesRequired > DestinationBreaches.Count())
            {
                // Candidates are limited to breaches adjacent to the first destination that
                // CanSpellBePreppedToBreach accepts.
                List<BreachController> possibleAdjacentBreaches = DestinationBreaches.First().AdjacentBreaches.Where((BreachController b) => CanSpellBePreppedToBreach(SpellBeingPrepped, b, true)).ToList();

                // select breach
                List<SelectBreachActivation> storedResults = new List<SelectBreachActivation>();

                // force selection
                IEnumerator selectBreach = GameController.ActivateSelectBreach(this, storedResults, possibleAdjacentBreaches, SelectBreachReason.PrepSpell, MagePreppingSpell.ToEnumerable(), false);
                // The selection is awaited so storedResults is filled before GetSelectedBreach
                // reads it.
                GameController.ExhaustCoroutine(selectBreach);
                yield return GameController.StartCoroutine(selectBreach);

                extraRecipients = new List<LocationController>();

                BreachController additionalBreach = GetSelectedBreach(storedResults);
                // The chosen breach becomes both a destination and the only extra recipient for
                // the move.
                DestinationBreaches.Add(additionalBreach);
                extraRecipients.Add(additionalBreach);
            }
            else
            {
                // Without a selection, every breach after the first is an extra recipient.
                extraRecipients = DestinationBreaches.Skip(1).Cast<LocationController>().ToList();
            }

            // move the card to that breach
            GameAction moveCardAction = GameController.MoveCard(this, SpellBeingPrepped, DestinationBreaches.First(), MoveCardReason.PrepSpell, null, extraRecipients);
            var moveCardToNewBreachCoroutine = GameController.DoAction(moveCardAction, true, true);
            GameController.ExhaustCoroutine(moveCardToNewBreachCoroutine);
            yield return GameController.StartCoroutine(moveCardToNewBreachCoroutine);

            // add triggers for the prepped card
            SpellBeingPrepped.AddInPlayCardTriggers();

            // perform the effect the spell has once preped
            var prepCoroutine = SpellBeingPrepped.Prep();
            // Triggers were added after the move and before this Prep call, so they are in place
            // while the prep effect runs.
            GameController.ExhaustCoroutine(prepCoroutine);
            yield return GameController.StartCoroutine(prepCoroutine);

            Journal.RecordPrepSpellJournalEntry(Game, MagePreppingSpell.Mage, SpellBeingPrepped.PlayerCard);
        }

        public override string ToString()
        {
            return "[" + this.GetType().Name + ": Spell=" + SpellBeingPrepped.Identifier + ", DestinationBreaches=" + DestinationBreaches.Select(b => b.Identifier).ToCommaList() + "]";
        }

        public override string ToFriendlyString(bool past)
        {
            string verbTense = past ? "was" : "is";
            string breachText = this.DestinationBreaches.First().ToFriendlyString();
            if (DestinationBreaches.Count() >= 1)
            {
                // Names all destination breaches in one comma list joined with "and".
                breachText = DestinationBreaches.Select(b => b.ToFriendlyString()).ToList().ToCommaList(includeAnd: true);
            }
            return SpellBeingPrepped.Title + " " + verbTense + " prepped to " + breachText + ".";
        }
    }
}
