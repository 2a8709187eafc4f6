/*
 * Stores one reveal as a journal entry; the revealing source and the revealed cards are fixed by
 * the constructor.
 */
using System;
using System.Collections.Generic;

namespace Handelabra.AeonsEnd.Engine.Model
{
    /// <summary>
    /// Records cards becoming known, and what revealed them.
    /// </summary>
    [Serializable]
    public class NewCardKnowledgeJournalEntry : JournalEntry
    {
        public BaseModel RevealingSource { get; }
        /// <summary>
        /// The list passed in is held as is, not copied, so later edits to it show through this
        /// entry.
        /// </summary>
        public List<Card> CardsWithNewKnowledge { get; }

        public NewCardKnowledgeJournalEntry(Game game, BaseModel revealingSource, List<Card> cardsWithNewKnowledge)
            : base(game)
        {
            RevealingSource = revealingSource;
            CardsWithNewKnowledge = cardsWithNewKnowledge;
        }
    }
}
