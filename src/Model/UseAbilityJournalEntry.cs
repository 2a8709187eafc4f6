using System;

namespace Handelabra.AeonsEnd.Engine.Model
{
    /// <summary>
    /// Records a mage using their ability.
    /// </summary>
    [Serializable]
    public class UseAbilityJournalEntry : JournalEntry
    {
        public Mage MageUsingAbility { get; }

        public UseAbilityJournalEntry(Game game, Mage mageUsingAbility)
            : base(game)
        {
            MageUsingAbility = mageUsingAbility;
        }
    }
}
