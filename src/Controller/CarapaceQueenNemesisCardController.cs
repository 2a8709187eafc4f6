/*
 * Base class for Carapace Queen nemesis cards that gives subclasses typed access to their nemesis
 * controller.
 */
using Handelabra;
using Handelabra.AeonsEnd.Engine;
using Handelabra.AeonsEnd.Engine.Model;
using Handelabra.AeonsEnd.Engine.Controller;
namespace Handelabra.AeonsEnd.Engine.Controller
{
		public class CarapaceQueenNemesisCardController : NemesisCardController
		{
				public CarapaceQueenNemesisCardController (GameController gameController, NemesisCard nemesisCard) : base (gameController, nemesisCard)
				{
				}

				protected CarapaceQueenNemesisController CarapaceQueen {
						get {
								// The as cast yields null when the nemesis controller is of
								// another type.
								return this.NemesisController as CarapaceQueenNemesisController;
						}
				}
		}
}
