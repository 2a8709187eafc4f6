/*
 * Base class for Crooked Mask nemesis cards, giving subclasses typed access to their nemesis
 * controller.
 */
using Handelabra;
using Handelabra.AeonsEnd.Engine;
using Handelabra.AeonsEnd.Engine.Controller;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
	public class CrookedMaskNemesisCardController : NemesisCardController
	{
		public CrookedMaskNemesisCardController(GameController gameController, NemesisCard nemesisCard)
			: base(gameController, nemesisCard)
		{

		}

		/// <summary>
		/// The as cast yields null instead of throwing when the nemesis controller is some other
		/// type.
		/// </summary>
		public CrookedMaskNemesisController CrookedMask { get { return NemesisController as CrookedMaskNemesisController; } }
	}
}
