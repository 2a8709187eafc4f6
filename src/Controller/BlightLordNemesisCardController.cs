/*
 * Base for Blight Lord nemesis cards, giving subclasses the nemesis controller as a
 * BlightLordNemesisController so they can call its jade methods.
 */
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
	public class BlightLordNemesisCardController : NemesisCardController
	{
		public BlightLordNemesisCardController (GameController gameController, NemesisCard nemesisCard)
			: base(gameController, nemesisCard)
		{
		}

        /// <summary>
        /// Uses as, so it yields null when the card's nemesis controller is another type.
        /// </summary>
        protected BlightLordNemesisController BlightLord
        {
            get
            {
                return this.NemesisController as BlightLordNemesisController;
            }
        }
	}
}
