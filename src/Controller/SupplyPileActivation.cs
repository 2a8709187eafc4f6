/*
 * Lets a mage gain the top card of a supply pile, paying its aether cost unless the cost is
 * ignored, and put it into a chosen location. DestinationChoices is rebuilt on every read from the
 * override, the card's own gain destinations, any extra choices and the mage's discard pile. The
 * view picks one of these through GiveInfo, and DoActivation then spends aether, runs the gain
 * action and records the gained card. The activation is disabled for an empty or unaffordable
 * pile, and for a nemesis-owned pile when it would be the only choice besides continuing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class SupplyPileActivation : Activation
    {
        public LocationController SupplyPile { get; private set; }

        /// <summary>
        /// Computed fresh on each read, so it follows the current top card. An override hides every
        /// other choice. Distinct drops repeats, for example when the card's gain destinations
        /// already include the mage's discard pile.
        /// </summary>
        public IEnumerable<LocationController> DestinationChoices
        {
            get
            {
                List<LocationController> choices = new List<LocationController>();
                if (OverrideDestination != null)
                {
                    choices.Add(OverrideDestination);
                }
                else
                {
                    if (PlayerCardToGain != null && MageToGainCard != null)
                    {
                        choices.AddRange(PlayerCardToGain.GetGainCardDestinations(MageToGainCard));
                    }
                    if (AdditionalDestinationChoices != null)
                    {
                        choices.AddRange(AdditionalDestinationChoices);
                    }
                    if (MageToGainCard != null)
                    {
                        choices.Add(MageToGainCard.Discard); //Gained cards can always go into the Discard pile
                    }
                }

                return choices.Distinct();
            }
        }

        public LocationController SelectedDestination { get; private set; }

        public bool IsEmpty
        {
            get { return SupplyPile.IsEmpty; }
        }

        /// <summary>
        /// Null when the pile has no cards, which also makes Cost null.
        /// </summary>
        public PlayerCardController PlayerCardToGain
        {
            get
            {
                if (SupplyPile.NumberOfCards <= 0)
                {
                    return null;
                }
                return SupplyPile.TopCard.ToPlayerCard();
            }
        }

        public int? Cost
        {
            get
            {
                if (PlayerCardToGain != null) { return PlayerCardToGain.Cost; }
                else { return null; }
            }
        }

        public MageController MageToGainCard { get; private set; }

        public bool IgnoreCost { get; private set; }

        public PlayerCardController CardThatWasGained { get; private set; }

        // Option to override the list of possible gain destinations with just one
        public LocationController OverrideDestination { get; private set; }

        public List<LocationController> AdditionalDestinationChoices { get; private set; }

        /// <summary>
        /// Built from the pile identifier and exclusivity, so two activations for the same pile
        /// share an identifier only if both are exclusive or both are not.
        /// </summary>
        public override string InstanceIdentifier { get { return string.Format("SupplyPile-{0}-Exclusive-{1}-", SupplyPile.Identifier, IsExclusive); } }

        public SupplyPileActivation(GameController gameController,
            BaseController source,
            IEnumerable<MageController> decisionMakers,
            LocationController supplyPile,
            MageController mageToGainCard,
            bool ignoreCost = false,
            LocationController overrideDestination = null,
            bool isOptional = true,
            bool isExclusive = false,
            List<LocationController> additionalDestinationChoices = null)
            : base(gameController, source, decisionMakers, false, isExclusive, isOptional)
        {

            SupplyPile = supplyPile;
            MageToGainCard = mageToGainCard;
            IgnoreCost = ignoreCost;

            // Only set this if we're actually gaining a card, otherwise if you declare an empty supply pile using Cost Talents for example this will be wrong next time
            CardThatWasGained = null;

            // OverrideDestination and AdditionalDestinationChoices are still null here, so the
            // default comes only from the card's gain destinations and the discard pile. It is
            // null when the mage is null and the pile is empty.
            SelectedDestination = DestinationChoices.FirstOrDefault();

            OverrideDestination = overrideDestination;
            // A given override replaces the default chosen above.
            if (overrideDestination != null)
            {
                SelectedDestination = overrideDestination;
            }

            if (additionalDestinationChoices != null)
            {
                // When the extra choices include breaches and the top card is a spell, only
                // breaches that spell can be prepped to are kept. For example, with extras [X,
                // breach A, breach B] where only B accepts the spell, the result is [X, B]:
                // non-breach locations come first, then the allowed breaches.
                if (additionalDestinationChoices.Any(l => l.IsBreach) && SupplyPile.TopCard != null && SupplyPile.TopCard.IsPlayerCard && SupplyPile.TopCard.ToPlayerCard().IsSpell)
                {
                    // Find all able-to-be-prepped breaches if it's a spell
                    SpellPlayerCardController spell = SupplyPile.TopCard.ToPlayerCard().ToSpell();
                    // The outer Where is deferred, so the prep check runs when AddRange enumerates
                    // it below.
                    var filteredDestinations = additionalDestinationChoices.Where(l => l.IsBreach).ToList().Where(l => GameController.CanSpellBePreppedToBreach(spell, l.ToBreach(), true, false));
                    AdditionalDestinationChoices = new List<LocationController>();
                    AdditionalDestinationChoices.AddRange(additionalDestinationChoices.Where(l => !l.IsBreach));
                    AdditionalDestinationChoices.AddRange(filteredDestinations);
                }
                else
                {
                    AdditionalDestinationChoices = additionalDestinationChoices;
                }
            }
        }

        protected override bool ShouldBeEnabledNow()
        {
            // Checked first, so the TopCard lookup on the next line always has a card.
            if (SupplyPile.NumberOfCards == 0) { return false; }
            // Affordability is only checked when a mage is set and the cost is not ignored.
            if (!IgnoreCost && MageToGainCard != null && !CanMageAffordPlayerCard(MageToGainCard, SupplyPile.TopCard.ToPlayerCard())) { return false; }

            if (SupplyPile.OwnerNemesisController != null)
            {
                // Check to see if they have nothing else to do this turn. In which case skip that supply pile.

                var enabledActivations = GameController.Activations
                    .Where(a => a.IsEnabled);
                // Exactly two enabled activations, each being this one or a ContinueActivation,
                // means a nemesis pile is the only real option left, so it is turned off.
                if (enabledActivations.Count() == 2
                    && enabledActivations.All(a => a == this || a is ContinueActivation))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// A destination outside DestinationChoices is logged and the previous selection stays.
        /// With an override, a valid call always selects the override.
        /// </summary>
        public void GiveInfo(LocationController destination)
        {
            if (DestinationChoices.Contains(destination))
            {
                HasViewGivenInfo = true;

                if (OverrideDestination == null)
                {
                    SelectedDestination = destination;
                }
                else
                {
                    SelectedDestination = OverrideDestination;
                }
            }
            else
            {
                Log.Warning(string.Format("View tried to set {0}'s {1} to {2}, ", GetType().Name, "SelectedDestination", destination)
                    + "but that is not one of the DestinationChoices: " + DestinationChoices.ToCommaList());
            }
        }

        /// <summary>
        /// Reports the first null among the pile, the mage and the destination, in that order.
        /// Returning null means nothing to warn about.
        /// </summary>
        protected override string GetWarningOutput()
        {
            if (SupplyPile == null)
            {
                return string.Format("{0} is null", "SupplyPile");
            }

            if (MageToGainCard == null)
            {
                return string.Format("{0} is null", "MageToGainCard");
            }

            if (SelectedDestination == null)
            {
                return string.Format("{0} is null", "SelectedDestination");
            }

            return null;
        }

        public override IEnumerator DoActivation()
        {
            RecordUseActivationJournalEntry(supplyPile: SupplyPile.Location, destination: SelectedDestination.Location);
            // Aether is spent before the gain, while PlayerCardToGain still points at the card
            // about to be taken.
            if (!IgnoreCost)
            {
                IEnumerator spend = GameController.DoAction(GameController.SpendAether(this, MageToGainCard, PlayerCardToGain.Cost, PlayerCardToGain.AetherTypes), true, true);
                GameController.ExhaustCoroutine(spend);
                yield return GameController.StartCoroutine(spend);
            }

            // The gained card is only captured when the action is a GainCardAction that succeeded.
            // Otherwise CardThatWasGained stays null from the constructor, so an empty-pile
            // declaration records no card.
            List<GainCardAction> storedResults = new List<GainCardAction>();
            GameAction gainAction = GameController.GainCard(this, SupplyPile, MageToGainCard, SelectedDestination);
            if (gainAction is GainCardAction)
            {
                storedResults.Add(gainAction as GainCardAction);
            }
            IEnumerator gain = GameController.DoAction(gainAction, true, true);
            GameController.ExhaustCoroutine(gain);
            yield return GameController.StartCoroutine(gain);
            if (storedResults.Any(gc => gc.IsSuccessful))
            {
                // If more than one stored action succeeded, the first one wins.
                CardThatWasGained = storedResults.Where(gc => gc.IsSuccessful).First().CardToGain;
            }
        }

        public override string ToString()
        {
            // Reads MageToGainCard.Identifier without a null check.
            return "[" + GetType().Name +
                ": SupplyPile=" + SupplyPile.Identifier +
                ", MageGainingCard=" + MageToGainCard.Identifier +
                "]";
        }

        public override string ToFriendlyString()
        {
            // The title comes from the pile's top card, which is the card PlayerCardToGain wraps.
            if (PlayerCardToGain != null)
            {
                string cardName = SupplyPile.TopCard.Title;
                return "Gain " + cardName + ".";
            }
            else
            {
                return "Empty Supply Pile";
            }
        }
    }
}
