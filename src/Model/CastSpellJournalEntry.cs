/*
 * Captures one spell cast as a journal entry; every property is get-only and set once by the
 * constructor.
 */
using System;
using System.Collections.Generic;

namespace Handelabra.AeonsEnd.Engine.Model
{
    /// <summary>
    /// Records a mage casting a spell, with its target, the breaches it was cast from and what cast it.
    /// </summary>
    [Serializable]
    public class CastSpellJournalEntry : JournalEntry
    {
        public Mage MageThatCastSpell { get; }
        public PlayerCard SpellCast { get; }
        public bool ShouldDiscardSpell { get; }
        public DamageTarget Target { get; }
        /// <summary>
        /// Holds the list passed in, not a copy, so changes made to that list afterwards are seen
        /// through this entry.
        /// </summary>
        public List<Breach> CastingBreaches { get; }
        public bool DelayedTargeting { get; }
        /// <summary>
        /// Typed as BaseModel, so any model, not just a card or a mage, can be recorded as what
        /// cast the spell.
        /// </summary>
        public BaseModel CastSource { get; }

        public CastSpellJournalEntry(Game game, Mage mageCastingSpell, PlayerCard spellBeingCast, bool shouldDiscardSpell, DamageTarget target, List<Breach> castingBreaches, bool delayedTargeting, BaseModel castSource)
            : base(game)
        {
            MageThatCastSpell = mageCastingSpell;
            SpellCast = spellBeingCast;
            ShouldDiscardSpell = shouldDiscardSpell;
            Target = target;
            CastingBreaches = castingBreaches;
            DelayedTargeting = delayedTargeting;
            CastSource = castSource;
        }
    }
}
