/*
 * Shuffles a location's cards with the game's random generator, then marks every card in it as
 * having an unknown order. When the shuffled location is the turn-order deck, the first wild
 * turn-order card also has its associated turn taker reset.
 */
using System.Linq;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class ShuffleCardsAction : GameAction
    {
        public LocationController LocationWithCardsBeingShuffled
        {
            get;
            private set;
        }

        public ShuffleCardsAction(GameController gameController, BaseController source, LocationController locationsCardsToShuffle) : base(gameController, source)
        {
            LocationWithCardsBeingShuffled = locationsCardsToShuffle;
        }

        public override void DoAction()
        {
            Handelabra.AeonsEnd.Engine.Model.Location location = LocationWithCardsBeingShuffled.Location;
            if (location != null)
            {
                // The shuffle draws from Game.RNG, the game's own generator, rather than a new
                // one.
                location.ShuffleCards(Game.RNG);

                // The ordering of cards in this location is no longer known
                foreach (var card in location.Cards)
                {
                    // Every card is marked, so later logic cannot rely on positions that were
                    // known before the shuffle.
                    card.SetKnownOrdering(false);
                }
            }

            // After shuffling the turn-order deck, reset the associated TurnTaker of the wild turn-order card
            if (location == TurnOrderDeck.Location)
            {
                // Only the first wild card found is reset. If the deck has no wild card, nothing
                // is reset.
                TurnOrderCardController wiley = TurnOrderDeck.TurnOrderCardControllers.Where((TurnOrderCardController toc) => toc.TurnOrder == TurnOrder.Wild).FirstOrDefault();
                if (wiley != null)
                {
                    wiley.ResetAssociatedTurnTakerController();
                }
            }
        }

        public override string ToFriendlyString(bool past)
		{
			string wasOrIs = past ? "was" : "is";
			// For example, a location titled "Deck" gives "Deck was shuffled." when past is true
			// and "Deck is shuffled." otherwise.
			return LocationWithCardsBeingShuffled.Title + " " + wasOrIs + " shuffled.";
		}

		public override string ToString()
        {
            return string.Format("[{0}: LocationWithCardsBeingShuffled={1}]", GetType().Name, LocationWithCardsBeingShuffled);
        }

    }
}
