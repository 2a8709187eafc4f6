/*
 * Spell card that adds 1 to the draw hand size of the mage who owns its breach, and leaves every
 * other mage unchanged.
 */
using System.Linq;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
	public class SagesBrandCardController : SpellPlayerCardController
	{
		
		public SagesBrandCardController(GameController gameController, PlayerCard playerCard) : base(gameController, playerCard)
		{
			AddToAskList(AskType.AdjustMageDrawHandSize);
		}
		
		public override int? AskForMageDrawHandSizeAdjustment(MageController mage)
		{
			// Any() short-circuits first, so with no breach the answer is null.
			if (OwnerBreachControllers.Any() && OwnerBreachController.OwnerMageController == mage)
            {
                return 1;
			}
			return null;
		}


    }

}
