/*
 * Overrides GetGainCardDestinations to return the given mage's discard pile and then deck, without
 * consulting the base class.
 */
using Handelabra.AeonsEnd.Engine.Controller;
using Handelabra.AeonsEnd.Engine.Model;
using System.Collections.Generic;

namespace Handelabra.AeonsEnd.Engine.Controller
{
	public class VriswoodAmberCardController : GemPlayerCardController
	{
        public VriswoodAmberCardController(GameController gameController, PlayerCard playerCard)
            : base(gameController, playerCard)
        {
        }

        #region Override Methods
        public override IEnumerable<LocationController> GetGainCardDestinations(MageController mage)
        {
            return new LocationController[] { mage.Discard, mage.Deck };
        }
        #endregion
    }
}
