/*
 * Wraps a turn order card so the engine can show a title for it and track which turn taker it
 * currently stands for. The title comes from the card's turn order value, with each mage slot
 * mapped to a mage controller by position. The association lives on the card itself: it is set and
 * cleared through this controller and read back as a controller lookup.
 */
using System.Linq;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class TurnOrderCardController : CardController
    {
        public TurnOrder TurnOrder => TurnOrderCard.TurnOrder;

        public TurnOrderCard TurnOrderCard => Card as TurnOrderCard;

        public override string Title
        {
            get
            {
                // Mage slots index MageControllers by position, so MageTwo takes the second
                // controller and titles follow that collection's order.
                switch (TurnOrder)
                {
                    case TurnOrder.MageOne:
                        return GameController.MageControllers.First().Title;
                    case TurnOrder.MageTwo:
                        return GameController.MageControllers.ElementAt(1).Title;
                    case TurnOrder.MageThree:
                        return GameController.MageControllers.ElementAt(2).Title;
                    case TurnOrder.MageFour:
                        return GameController.MageControllers.ElementAt(3).Title;
                    case TurnOrder.Nemesis:
                        return "Nemesis";
                    case TurnOrder.Wild:
                        return "Wild";
                    default:
                        return "Unknown";
                }
            }
        }

        /// <summary>
        /// Looked up again on each read from the card's stored turn taker, so it reflects the
        /// latest set or reset call.
        /// </summary>
        public TurnTakerController AssociatedTurnTakerController => FindTurnTakerController(TurnOrderCard.AssociatedTurnTaker);

        public TurnOrderCardController(GameController gameController, TurnOrderCard turnOrderCard) : base(gameController, turnOrderCard)
        {
        }

        public void SetAssociatedTurnTakerController(TurnTakerController turnTakerController)
        {
            TurnOrderCard.SetAssociatedTurnTaker(turnTakerController.TurnTaker);
        }

        public void ResetAssociatedTurnTakerController()
        {
            // Passing null detaches the card from any turn taker.
            TurnOrderCard.SetAssociatedTurnTaker(null);
        }
    }
}
