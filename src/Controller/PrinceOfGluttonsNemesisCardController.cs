/*
 * Base class for Prince of Gluttons nemesis cards, exposing the nemesis controller cast for the
 * devour calls in derived cards.
 */
using Handelabra.AeonsEnd.Engine;
using Handelabra.AeonsEnd.Engine.Controller;
using Handelabra.AeonsEnd.Engine.Model;


namespace Handelabra.AeonsEnd.Engine.Controller
{
	public class PrinceOfGluttonsNemesisCardController : NemesisCardController
	{
		public PrinceOfGluttonsNemesisCardController(GameController gameController, NemesisCard nemesisCard) : base(gameController, nemesisCard)
		{

		}

		/// <summary>
		/// Gives null when the card's nemesis controller is of another type.
		/// </summary>
		protected PrinceOfGluttonsNemesisController PrinceOfGluttons
		{
			get
			{
				return this.NemesisController as PrinceOfGluttonsNemesisController;
			}
		}
	}

}
