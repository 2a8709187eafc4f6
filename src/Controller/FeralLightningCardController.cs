/*
 * Defines a spell that may be prepped to a closed breach: it answers the
 * CanSpellBePreppedToClosedBreach ask with true for itself and gives the base answer for any other
 * spell.
 */
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
	public class FeralLightningCardController : SpellPlayerCardController
	{
		public FeralLightningCardController(GameController gameController, PlayerCard playerCard)
			: base(gameController, playerCard)
		{
            AddToAskList(AskType.CanSpellBePreppedToClosedBreach);
        }

        public override bool? AskIfSpellCanBePreppedToClosedBreach(SpellPlayerCardController spell, BreachController breach)
        {
            if(spell == this)
            {
                return true;
            }
            return base.AskIfSpellCanBePreppedToClosedBreach(spell, breach);
        }
    }
}
