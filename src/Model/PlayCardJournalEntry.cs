/*
 * Stores one card play as a journal entry; the three get-only properties are set once by the
 * constructor.
 */
using System;

namespace Handelabra.AeonsEnd.Engine.Model
{
    /// <summary>
    /// Records a card being played, and what played it.
    /// </summary>
    [Serializable]
    public class PlayCardJournalEntry : JournalEntry
    {
        public TurnTaker TurnTakerThatPlayedCard { get; }
        public Card CardPlayed { get; }
        /// <summary>
        /// As a BaseModel, the play's cause can be any model, recorded apart from the turn taker
        /// credited with the play.
        /// </summary>
        public BaseModel PlaySource { get; }

        public PlayCardJournalEntry(Game game, TurnTaker turnTakerThatPlayedCard, Card cardPlayed, BaseModel playSource)
            : base(game)
        {
            TurnTakerThatPlayedCard = turnTakerThatPlayedCard;
            CardPlayed = cardPlayed;
            PlaySource = playSource;
        }
    }
}
