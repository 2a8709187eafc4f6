using System;
using System.Linq;
using System.Collections.Generic;

namespace Handelabra.AeonsEnd.Engine.Model
{
	/// <summary>
	/// A pile of cards with its own sub-piles. Index 0 is the bottom card and the last index is the
	/// top, so TopCard and BottomCard read the list's two ends.
	/// </summary>
	[System.Serializable]
    public class Location : BaseModel
    {
		#region Private Fields

		private List<Card> _cards;
		private List<Location> _subLocations;
		private string _title;

		#endregion

		#region Accessor Properties

		/// <summary>
		/// The TurnTaker or Location that this location belongs to. For example,
		/// defense locations or subdecks belong to either a TurnTaker or a Location,
		/// respectively.
		/// </summary>
		public BaseModel Owner { get; private set; }

		/// <summary>
		/// The original owner. This is unlikely to change, but could if you have a card that
		/// changes hands, or change locations. This is mostly used to track cards properly after
		/// serialization / deserialization.
		/// </summary>
		public BaseModel OriginalOwner { get; private set; }

		/// <summary>
		/// The type of this location.
		/// </summary>
		public LocationType LocationType { get; private set; }

		/// <summary>
		/// All cards at this location.
		/// </summary>
		public IEnumerable<Card> Cards { get { return _cards; } }

		/// <summary>
		/// The number of times this location has been shuffled.
		/// </summary>
		public int ShuffleCount { get; private set; }

		/// <summary>
		/// All sublocations in this location.
		/// </summary>
		public IEnumerable<Location> SubLocations { get { return _subLocations; } }

		/// <summary>
		/// Whether all cards are face down or face up. Default false (face down). Overrides the TurnTaker default, 
		/// and works regardless of the TurnTaker setting.
		/// </summary>
		public bool OverrideShowCardsFaceUp { get; private set; }

		public int NumberOfCards
		{
			get { return Cards.Count(); }
		}

		public override string Title
		{
			get
			{
				if (_title == null)
				{
					// With no title given, the title is built from the owner's, e.g. "Kadir's
					// Hand"; this needs Owner to be non-null.
					return string.Format("{0}'s {1}", Owner.Title, LocationType);
				}
				return _title;
			}
		}

		public Card TopCard
		{
			get { return Cards.LastOrDefault(); }
		}

		public Card BottomCard
		{
			get { return Cards.FirstOrDefault(); }
		}

		public bool IsBreach
		{
			get { return this is Breach; }
		}

		public bool IsSupplyPile
		{
			get { return LocationType == LocationType.SupplyPile; }
		}

		public bool IsPlayArea
		{
			get { return LocationType == LocationType.PlayArea; }
		}

		public bool IsHand
		{
			get { return LocationType == LocationType.Hand; }
		}

		public bool IsDeck
		{
			get { return LocationType == LocationType.Deck; }
		}

		public bool IsDiscard
		{
			get { return LocationType == LocationType.Discard; }
		}

		public bool IsRevealArea
		{
			get { return LocationType == LocationType.RevealArea; }
		}

		public TurnTaker OwnerTurnTaker
		{
			get
			{
				// The loop follows Owner links up through parent locations until it reaches a
				// TurnTaker, so a sub-location reports its parent's turn taker.
				if (Owner is TurnTaker)
				{
					return Owner as TurnTaker;
				}
				else if (Owner is Location)
				{
					return OwnerLocation.OwnerTurnTaker;
				}
				return null;
			}
		}

		public TurnTaker OriginalOwnerTurnTaker
		{
			get
			{
				if (OriginalOwner is TurnTaker)
				{
					return OriginalOwner as TurnTaker;
				}
				else if (OriginalOwner is Location)
				{
					return OriginalOwnerLocation.OriginalOwnerTurnTaker;
				}
				return null;
			}
		}

		public Location OwnerLocation
		{
			get { return Owner as Location; }
		}

		public Location OriginalOwnerLocation
		{
			get { return OriginalOwner as Location; }
		}

		public Mage OwnerMage
		{
			get { return OwnerTurnTaker as Mage; }
		}

		public Nemesis OwnerNemesis
		{
			get { return OwnerTurnTaker as Nemesis; }
		}

		public int NumberOfSubLocations
		{
			get { return SubLocations.Count(); }
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Owner and OriginalOwner start out equal; only SetOwner later moves Owner, so
		/// OriginalOwner keeps the first owner.
		/// </summary>
		public Location(BaseModel owner, LocationType type, string title = null, string identifier = null)
		{
			Owner = owner;
			OriginalOwner = owner;
			LocationType = type;
			_title = title;
			_cards = new List<Card>();
			_subLocations = new List<Location>();
			if (identifier != null)
			{
				Identifier = identifier;
			}
			OverrideShowCardsFaceUp = false;
		}

		#endregion

		#region Mutator Methods

		/// <summary>
		/// Sets the owner of this location.
		/// </summary>
		/// <param name="owner"></param>
		public void SetOwner(BaseModel owner)
		{
			Owner = owner;
		}

		/// <summary>
		/// Adds cards to this location.
		/// </summary>
		/// <param name="cards">The cards to add.</param>
		/// <param name="toBottom">Place these cards on the bottom of this location.</param>
		public void AddCards(IEnumerable<Card> cards, bool toBottom = false, int? toIndex = null)
		{
			// Weird reverse thing helps the cards stay the same relative order when sent to bottom of deck
			foreach (Card card in cards.Reverse())
			{
				// Each card in turn is put at the bottom, or at the same toIndex. Going in reverse
				// lets the first card of the input end up lowest, so the cards keep the same
				// relative order.
				AddCard(card, toBottom, toIndex);
			}
		}

		/// <summary>
		/// Adds a card to this location.
		/// </summary>
		/// <param name="card">The card to add.</param>
		/// <param name="toBottom">Place this card on the bottom of this location</param>
		public virtual void AddCard(Card card, bool toBottom = false, int? toIndex = null, bool cardGoingToMultipleLocations = false)
		{
			if (card != null)
			{
				if (toBottom && toIndex.HasValue)
				{
					Log.Warning("Location.AddCard() called with both \"toBottom\" set to true, and a \"toIndex\" value provided. \"toIndex\" takes priority.");
				}

				// Adding a card already at this location changes nothing, not even its position;
				// use SetTopCard or SetBottomCard to reorder.
				if (!_cards.Contains(card))
				{
					// Remove the card from its current location if it has one
					if (card.OwnerLocations != null && !cardGoingToMultipleLocations)
					{
						// A card with no extra locations is taken off every pile it is on, so it
						// sits at just one location. When cardGoingToMultipleLocations is set, it
						// keeps its current piles and this one is added.
						foreach (Location location in card.OwnerLocations)
						{
							location.RemoveCard(card);
						}
					}

					if (toIndex.HasValue)
					{
						// toIndex is checked before toBottom, so it takes priority. An index
						// beyond the card count throws from List.Insert.
						_cards.Insert(toIndex.Value, card);
					}
					else if (toBottom)
					{
						_cards.Insert(0, card);
					}
					else
					{
						_cards.Add(card);
					}
					// This runs after the insert so that the card's back-reference matches the
					// list it is now in.
					card.SetOwnerLocation(this, cardGoingToMultipleLocations);

					// When a player card enters a pile owned by a different mage, ownership moves
					// to that mage. It is removed from the old turn taker's OwnedCards first.
					if (card is PlayerCard && OwnerMage != null && card.OwnerTurnTaker != OwnerMage) 
					{
						if (card.OwnerTurnTaker != null)
						{
							card.OwnerTurnTaker.RemoveCard(card);
						}
						OwnerMage.AddCard(card as PlayerCard);
					}
				}
			}
			else
			{
				Log.Error("AddCard() was called with a null Card to add to " + Title + ".");
			}
		}

		/// <summary>
		/// Removes a card from this location.
		/// </summary>
		/// <param name="card">The card to remove.</param>
		public virtual void RemoveCard(Card card)
		{
			if (_cards.Contains(card))
			{
				_cards.Remove(card);
				// SetOwnerLocation(null) clears both the main owner location and any additional
				// ones, even if the card is still listed in other piles.
				card.SetOwnerLocation(null);
			}
		}

		/// <summary>
		/// Removes multiple cards from this location.
		/// </summary>
		/// <param name="cards"></param>
		public void RemoveCards(IEnumerable<Card> cards)
		{
			foreach (Card card in cards)
			{
				RemoveCard(card);
			}
		}

		/// <summary>
		/// Shuffle all cards at this location and increment ShuffleCount.
		/// </summary>
		public void ShuffleCards(System.Random randomizer)
		{
			// The count goes up before the shuffle, so every call is counted, including calls on
			// empty or single-card piles.
			ShuffleCount++;
			_cards.Shuffle(randomizer);
		}

		public IEnumerable<Card> FindCards(Func<Card, bool> cardCriteria)
		{
			return Cards.Where(cardCriteria);
		}

		public void SetTopCard(Card card)
		{
			if (_cards.Contains(card))
			{
				_cards.Remove(card);
				// Moving the card to the end of the list makes it the top card.
				_cards.Add(card);
			}
			else
			{
				Log.Warning("SetTopCard() called for Location " + Title + ", but Card was not found at location: " + card.Title);
			}
		}

		public void SetBottomCard(Card card)
		{
			if (_cards.Contains(card))
			{
				_cards.Remove(card);
				_cards.Insert(0, card);
			}
			else
			{
				Log.Warning("SetTopCard() called for Location " + Title + ", but Card was not found at location: " + card.Title);
			}
		}

		public IEnumerable<TurnOrderCard> FindTurnOrderCards(Func<TurnOrderCard, bool> criteria)
		{
			return Cards.Where((c) => c is TurnOrderCard && criteria(c as TurnOrderCard)).Cast<TurnOrderCard>();
		}

		public void AddSubLocation(Location location)
		{
			if (!_subLocations.Contains(location))
			{
				_subLocations.Add(location);
				// Adding a location here makes this location its owner. Removing it does not reset
				// the owner.
				location.SetOwner(this);
			}
		}

		public void RemoveSubLocation(Location location)
		{
			if (_subLocations.Contains(location))
			{
				_subLocations.Remove(location);
			}
		}

		/// <summary>
		/// Sets a sub location to null in this location. Useful for defenses.
		/// </summary>
		/// <param name="location"></param>
		public void NullifySubLocation(Location location)
		{
			if (_subLocations.Contains(location))
			{
				// The slot stays in the list holding null, so later sub-locations keep their
				// positions. Callers going through SubLocations must allow for null entries.
				_subLocations.Replace(location, null);
			}
		}

		public Location GetSubLocation(string subLocationIdentifier)
		{
			// If identifiers repeat, this returns the first match. It returns null when nothing
			// matches.
			return _subLocations.Where((Location l) => l != null && l.Identifier == subLocationIdentifier).FirstOrDefault();
		}

        /// <summary>
        /// Valid for entire round
        /// </summary>
        /// <param name="showCards"></param>
        public void SetOverrideShowCardsFaceUp(bool showCards)
		{
			OverrideShowCardsFaceUp = showCards;
		}

		#endregion

		public override string ToString()
        {
			return "[Location: Owner=" + Owner?.Identifier + ", OriginalOwner=" + OriginalOwner?.Identifier + ", " +
				string.Format("{0}={1}, {2}={3}, ", "LocationType", LocationType, "Cards", Cards?.ToCommaList()) +
				string.Format("{0}={1}, {2}={3}, ", "ShuffleCount", ShuffleCount, "SubLocations", SubLocations?.ToCommaList()) +
				string.Format("{0}={1}]", "OverrideShowCardsFaceUp", OverrideShowCardsFaceUp);
        }
	}
}
