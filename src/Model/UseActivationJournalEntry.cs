/*
 * Journal entry that captures one use of an activation: its source, type name and instance
 * identifier, plus the arguments the activation was given. Every property is set once in the
 * constructor and has no setter. Arguments that a given activation did not take are simply passed
 * and stored as null. The entry keeps no logic of its own; reading these values back is left to
 * whoever walks the game's journal.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.AeonsEnd.Engine.Model
{
    /// <summary>
    /// Records an activation being used, with the choices given to it, so the same choice can be replayed.
    /// </summary>
    [Serializable]
    public class UseActivationJournalEntry : JournalEntry
    {
        public BaseModel Source { get; }
        public string ActivationType { get; }
        public string ActivationInstanceIdentifier { get; }
        public Mage Mage { get; }
        public Breach Breach { get; }
        public bool? OpenOrFocusBreach { get; }
        public Card Card { get; }
        public DamageTarget DamageTarget { get; }
        public int? EffectIndex { get; }
        public TurnTaker TurnTaker { get; }
        public int? Amount { get; }
        public Location SupplyPile { get; }
        public Location Destination { get; }
        public List<string> OtherActivations { get; }
        public List<Location> AdditionalDestinations { get; }

        public UseActivationJournalEntry(Game game, BaseModel source, string activationType, string instanceIdentifier, Mage mage, Breach breach, bool? openOrFocusBreach, Card card, DamageTarget damageTarget, int? effectIndex, TurnTaker turnTaker, int? amount, Location supplyPile, Location destination, IEnumerable<string> otherActivations, List<Location> additionalDestinations)
            : base(game)
        {
            Source = source;
            ActivationType = activationType;
            ActivationInstanceIdentifier = instanceIdentifier;
            Mage = mage;
            Breach = breach;
            OpenOrFocusBreach = openOrFocusBreach;
            Card = card;
            DamageTarget = damageTarget;
            EffectIndex = effectIndex;
            TurnTaker = turnTaker;
            Amount = amount;
            SupplyPile = supplyPile;
            Destination = destination;
            // ToList builds a new list, so later changes to the caller's sequence, or lazy
            // evaluation of it, do not alter what was recorded; a null argument stays null through
            // the ?. operator.
            OtherActivations = otherActivations?.ToList();
            // Unlike OtherActivations, this list is stored as the same reference the caller passed
            // in, with no copy made here.
            AdditionalDestinations = additionalDestinations;
        }
    }
}
