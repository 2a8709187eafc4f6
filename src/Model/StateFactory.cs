using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Model
{
    using System.Collections.Generic;

    /// <summary>
    /// Factory class to create states. Because states needs to be serialized with the game state, they get set as a subobject of the game.
    /// </summary>
    public class StateFactory
    {

        /// <summary>
        /// Create the sequence of states that we wish for this turn taker to enter.
        /// </summary>
        public static IEnumerable<State> CreateStatesForTurnTaker(TurnTaker turnTaker)
        {
            // The returned list order is the order the turn taker moves through its states.
            List<State> ret = new List<State>();

            // Every turn taker starts and ends a turn the same way; only the middle differs
            // between mages and others.
            ret.Add(new State(turnTaker, PhaseType.StartOfTurn, StateType.StartOfTurn, "Start of Turn"));

            // Only mages get the three casting states, and they come before Main.
            if (turnTaker.IsMage)
            {
                ret.Add(new State(turnTaker, PhaseType.Casting, StateType.StartOfCasting, "Start of Casting"));
                ret.Add(new State(turnTaker, PhaseType.Casting, StateType.Casting, "Casting"));
                ret.Add(new State(turnTaker, PhaseType.Casting, StateType.EndOfCasting, "End of Casting"));
            }
            ret.Add(new State(turnTaker, PhaseType.Main, StateType.Main, "Main"));

            if (turnTaker.IsMage)
            {
                // Only mages get a separate start-of-draw state; everyone else goes from Main
                // straight to Draw.
                ret.Add(new State(turnTaker, PhaseType.Draw, StateType.StartOfDraw, "Start of Draw"));
            }
            ret.Add(new State(turnTaker, PhaseType.Draw, StateType.Draw, "Draw"));
            ret.Add(new State(turnTaker, PhaseType.EndOfTurn, StateType.EndOfTurn, "End of Turn"));

            // A mage yields eight states and any other turn taker five.
            return ret;
        }
    }
}
