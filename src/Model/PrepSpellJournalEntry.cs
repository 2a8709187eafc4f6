/*
 * Journal entry holding the mage who prepped a spell and the prepped spell card, both set once in
 * the constructor beside whatever the JournalEntry base takes from the game.
 */
using System;

namespace Handelabra.AeonsEnd.Engine.Model
{
    /// <summary>
    /// Records a mage prepping a spell.
    /// </summary>
    [Serializable]
    public class PrepSpellJournalEntry : JournalEntry
    {
        public Mage MageThatPreppedSpell { get; }
        public PlayerCard PreppedSpell { get; }

        public PrepSpellJournalEntry(Game game, Mage mageThatPreppedSpell, PlayerCard preppedSpell)
            : base(game)
        {
            MageThatPreppedSpell = mageThatPreppedSpell;
            PreppedSpell = preppedSpell;
        }
    }
}
