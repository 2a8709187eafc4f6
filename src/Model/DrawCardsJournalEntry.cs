/*
 * Stores one draw as a journal entry, fixing the mage and the drawn cards when it is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.AeonsEnd.Engine.Model
{
    /// <summary>
    /// Records the cards a mage drew.
    /// </summary>
    [Serializable]
    public class DrawCardsJournalEntry : JournalEntry
    {
        public Mage MageDrawingCards { get; }
        public IEnumerable<Card> CardsDrawn { get; }

        public DrawCardsJournalEntry(Game game, Mage mageDrawingCards, IEnumerable<Card> cardsDrawn)
            : base(game)
        {
            MageDrawingCards = mageDrawingCards;
            // ToList snapshots the sequence now, so later changes to it leave this record alone; a
            // null sequence throws.
            CardsDrawn = cardsDrawn.ToList();
        }
    }
}
