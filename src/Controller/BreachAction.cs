/*
 * Abstract base for game actions that act on a single breach.
 */
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
	public abstract class BreachAction : GameAction
	{
		/// <summary>
		/// Set only by the constructor. GetBreachController gives read access from outside
		/// subclasses.
		/// </summary>
		protected BreachController BreachController { get; private set; }

		public BreachAction(GameController gameController, BaseController source, BreachController breach) 
			: base(gameController, source)
		{
			BreachController = breach;
		}

		public BreachController GetBreachController()
		{
			return BreachController;
		}

	}
}
