/*
 * Wraps a Location model and gives card controllers for its cards, using the base class lookups.
 * It builds controllers for its sub-locations when it is constructed. CardControllers builds a new
 * list on every read, in the model's card order, and GetTopCards treats the end of that list as
 * the top. The class also has filtered searches, debug reordering, and add and remove for
 * sub-locations that update the model and the controller list together.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
	public class LocationController : BaseController
	{
		public Location Location { get; set; }

		public override BaseModel BaseModel
		{
			get
			{
				return this.Location;
			}
		}

		/// <summary>
		/// A new list on every read: a snapshot that does not follow later changes to the location.
		/// </summary>
		public IEnumerable<CardController> CardControllers
		{
			get
			{
				return FindCardControllers(Location.Cards).ToList();
			}
		}

		public LocationType LocationType
		{
			get
			{
				return this.Location.LocationType;
			}
		}

		public CardController TopCard
		{
			get
			{
				return FindCardController(this.Location.TopCard);
			}
		}

		public CardController BottomCard
		{
			get
			{
				return FindCardController(this.Location.BottomCard);
			}
		}

		public int NumberOfCards
		{
			get
			{
				return this.Location.NumberOfCards;
			}
		}

		public int ShuffleCount
		{
			get
			{
				return this.Location.ShuffleCount;
			}
		}

		public TurnTakerController OwnerTurnTakerController
		{
			get
			{
				if (this.Location.OwnerTurnTaker != null)
				{
					return FindTurnTakerController(this.Location.OwnerTurnTaker);
				}

				return null;
			}
		}

		public TurnTakerController OriginalOwnerTurnTakerController
		{
			get
			{
				if (this.Location.OriginalOwnerTurnTaker != null)
				{
					return FindTurnTakerController(this.Location.OriginalOwnerTurnTaker);
				}

				return null;
			}
		}

		public virtual MageController OwnerMageController
		{
			get
			{
				return this.OwnerTurnTakerController as MageController;
			}
		}

		public NemesisController OwnerNemesisController
		{
			get
			{
				return this.OwnerTurnTakerController as NemesisController;
			}
		}
		
		/// <summary>
		/// Kept parallel to Location's sub-locations by AddSubLocation and RemoveSubLocation.
		/// </summary>
		public List<LocationController> SubLocationControllers { get; private set; }

		public int NumberOfSubLocations
		{
			get
			{
				return this.Location.NumberOfSubLocations;
			}
		}

		public IEnumerable<CardController> CardControllersInSubLocations
		{
			get
			{
				return this.SubLocationControllers.SelectMany(l => l.CardControllers);
			}
		}

		public IEnumerable<PlayerCardController> PlayerCardControllersInSubLocations
		{
			get
			{
				// Cast assumes every player card has a PlayerCardController; any other controller
				// type makes Cast throw InvalidCastException.
				return CardControllersInSubLocations.Where(cc => cc.IsPlayerCard).Cast<PlayerCardController>();
			}
		}

		public IEnumerable<PlayerCardController> PlayerCardControllers
		{
			get
			{
				return CardControllers.Where(cc => cc.IsPlayerCard).Cast<PlayerCardController>();
			}
		}

		public IEnumerable<TurnOrderCardController> TurnOrderCardControllers
		{
			get
			{
				return CardControllers.Where(cc => cc.IsTurnOrderCard).Cast<TurnOrderCardController>();
			}
		}

		public bool IsSupplyPile
		{
			get
			{
				return this.Location.IsSupplyPile;
			}
		}

		public bool IsEmpty
		{
			get
			{
				return NumberOfCards == 0;
			}
		}

		public bool IsBreach
		{
			get
			{
				return Location.IsBreach;
			}
		}

		public bool IsPlayArea
		{
			get
			{
				return Location.IsPlayArea;
			}
		}

		public bool IsDeck
		{
			get
			{
				return Location.IsDeck;
			}
		}

		public bool IsDiscard
		{
			get
			{
				return Location.IsDiscard;
			}
		}

		public bool IsHand
		{
			get
			{
				return Location.IsHand;
			}
		}
		public bool IsRevealArea
		{
			get
			{
				return Location.IsRevealArea;
			}
		}

		/// <summary>
		/// Locations that are not decks can always be viewed. A deck can be viewed only when it is
		/// its nemesis's specific deck and every nemesis card is an attack, power or minion, is
		/// known to exist, or is in this deck. One card of another type that is unknown and
		/// elsewhere makes it false.
		/// </summary>
		public bool AllowViewingAllCards
		{
			get
			{
				if (this.IsDeck)
				{
					if (this.OwnerNemesisController != null
						&& this == this.OwnerNemesisController.NemesisSpecificDeck
						&& this.OwnerNemesisController.NemesisCardControllers.All(c => 
						    c.IsAttack
						    || c.IsPower
						    || c.IsMinion
						    || c.KnownExistence
						    || c.OwnerLocationController == this
				        ))
					{
						return true;
					}
					return false;
				}
				return true;
			}
		}

		public bool OverrideShowCardsFaceUp
		{
			get
			{
				return this.Location.OverrideShowCardsFaceUp;
			}
		}

		public LocationController(GameController gameController, Location location) : base(gameController)
		{
			this.Location = location;
			// Sub-location controllers are created through the factory from the model's
			// sub-locations.
			this.SubLocationControllers = LocationControllerFactory.CreateInstances(gameController, location.SubLocations).ToList();
		}
		
		public IEnumerable<CardController> FindCardControllersAtLocation(Func<CardController, bool> cardCriteria)
		{
			// Null controllers are skipped before the criteria is called, so the criteria never
			// receives null.
			return CardControllers.Where(cc => cc != null && cardCriteria(cc));
		}

		public CardController FindCardControllerAtLocation(string identifier)
		{
			return FindCardControllersAtLocation(cc => cc.Identifier == identifier).FirstOrDefault();
		}

		public IEnumerable<PlayerCardController> FindPlayerCardControllersAtLocation(Func<PlayerCardController, bool> cardCriteria)
		{
			return this.PlayerCardControllers.Where(pcc => pcc != null && cardCriteria(pcc));
		}

		public CardController FindCardControllerAtLocation(Func<CardController, bool> cardCriteria)
		{
			return FindCardControllersAtLocation(cardCriteria).FirstOrDefault();
		}

		public IEnumerable<TurnOrderCardController> FindTurnOrderCardControllersAtLocation(string identifier)
		{
			return FindTurnOrderCardControllersAtLocation(cc => cc.Identifier == identifier);
		}

		public IEnumerable<TurnOrderCardController> FindTurnOrderCardControllersAtLocation(Func<TurnOrderCardController, bool> criteria)
		{
			// The criteria receives only turn-order cards, already cast.
			return FindCardControllersAtLocation((CardController cc) => cc.IsTurnOrderCard && criteria(cc as TurnOrderCardController)).Cast<TurnOrderCardController>();
		}

		public TurnOrderCardController FindTurnOrderCardControllerAtLocation(Func<TurnOrderCardController, bool> criteria)
		{
			return FindCardControllerAtLocation((CardController cc) => cc.IsTurnOrderCard && criteria(cc as TurnOrderCardController)) as TurnOrderCardController;
		}

		/// <summary>
		/// A card found elsewhere is first removed from its current location and added here, then
		/// placed on top.
		/// </summary>
		public void DebugSetTopCard(CardController cardController)
		{
			var card = cardController.Card;
			if (card != null)
			{
				if (!this.CardControllers.Contains(cardController))
				{
					card.OwnerLocation.RemoveCard(card);
					this.Location.AddCard(card);
				}
				this.Location.SetTopCard(card);
			}
		}

		/// <summary>
		/// Works only for a card already in this location; for any other card it does nothing.
		/// </summary>
		public void DebugSetBottomCard(CardController cardController)
		{
			var card = this.Location.FindCards(c => c.InstanceIdentifier == cardController.InstanceIdentifier).FirstOrDefault();
			if (card != null)
			{
				this.Location.SetBottomCard(card);
			}
		}

		public bool HasCardController(CardController cardController)
		{
			return this.CardControllers.Contains(cardController);
		}

		/// <summary>
		/// List.IndexOf gives -1 for a missing card, so this never returns null.
		/// </summary>
		public int? IndexOf(CardController cc)
		{
			return this.CardControllers.IndexOf(cc);
		}

		/// <summary>
		/// ElementAt throws ArgumentOutOfRangeException when the index is outside the card list.
		/// </summary>
		public CardController GetCardByIndex(int index)
		{
			return this.CardControllers.ElementAt(index);
		}

		/// <summary>
		/// The count is capped at the card total. Asking for 5 from 3 cards gives all 3, starting
		/// from the last card in the list.
		/// </summary>
		public IEnumerable<CardController> GetTopCards(int numberOfCards)
		{
			numberOfCards = Math.Min(numberOfCards, this.NumberOfCards);
			return this.CardControllers.Reverse().Take(numberOfCards);
		}

		/// <summary>
		/// Null unless this controller is a BreachController.
		/// </summary>
		public BreachController ToBreach()
		{
			return this as BreachController;
		}

		public override string ToString()
		{
			return string.Format(
				"[{0}: LocationType={1}, NumberOfCards={2}, OwnerTurnTakerController={3}, CardControllers={4}]",
				this.GetType().Name,
				this.LocationType,
				this.NumberOfCards,
				this.OwnerTurnTakerController?.Identifier,
				this.CardControllers.Select(cc => cc.Identifier).ToCommaList()
			);
		}

		public void AddSubLocation(LocationController location)
		{
			this.SubLocationControllers.Add(location);
			this.Location.AddSubLocation(location.Location);
		}

		/// <summary>
		/// Removing a location that is not present only logs a warning.
		/// </summary>
		public void RemoveSubLocation(LocationController location)
		{
			if (this.SubLocationControllers.Contains(location))
			{
				this.Location.RemoveSubLocation(location.Location);
				this.SubLocationControllers.Remove(location);
			}
			else
			{
				Log.Warning("Attempted to remove a location that doesn't exist here.");
			}
		}
	}
}
