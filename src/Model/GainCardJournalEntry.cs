/*
 * Stores one card gain as a journal entry; the mage and the card are set once by the constructor
 * and never change afterwards.
 */
using System;

namespace Handelabra.AeonsEnd.Engine.Model
{
    /// <summary>
    /// Records a mage gaining a card.
    /// </summary>
    [Serializable]
    public class GainCardJournalEntry : JournalEntry
    {
        public Mage MageGainingCard { get; }
        public PlayerCard CardGained { get; }

        public GainCardJournalEntry(Game game, Mage mageGainingCard, PlayerCard cardGained)
            : base(game)
        {
            MageGainingCard = mageGainingCard;
            CardGained = cardGained;
        }
    }
}
