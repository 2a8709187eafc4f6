/*
 * Base type for journal records, where each entry stores the game's turn index and state as they
 * stand when it is constructed.
 */
using System;

namespace Handelabra.AeonsEnd.Engine.Model
{
    [Serializable]
    public abstract class JournalEntry
    {
        public int TurnIndex { get; private set; }
        public State State { get; private set; }

        public JournalEntry(Game game)
        {
            TurnIndex = game.TurnIndex;
            State = game.State;
        }
    }
}
