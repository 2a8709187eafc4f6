/*
 * Stores one damage event as a journal entry; the three get-only properties are fixed by the
 * constructor.
 */
using System;

namespace Handelabra.AeonsEnd.Engine.Model
{
    /// <summary>
    /// Records damage being dealt to a target.
    /// </summary>
    [Serializable]
    public class DealDamageJournalEntry : JournalEntry
    {
        public BaseModel DamageSource { get; }
        /// <summary>
        /// Kept exactly as passed: the constructor does no range check, so a zero or negative
        /// amount is stored unchanged.
        /// </summary>
        public int Amount { get; }
        public DamageTarget DamageTarget { get; }

        public DealDamageJournalEntry(Game game, BaseModel damageSource, int amount, DamageTarget damageTarget)
            : base(game)
        {
            DamageSource = damageSource;
            Amount = amount;
            DamageTarget = damageTarget;
        }
    }
}
