/*
 * Abstract base for one card instance. It records the card's primary location plus any extra
 * locations it occupies at the same time, its owning turn taker, its home deck and discard, and a
 * per-instance number taken from a static counter. Text properties such as Title and EffectBody
 * read through to the CardDefinition that each subclass supplies. Location.AddCard and
 * TurnTaker.AddCard/RemoveCard call the setters here, so those classes keep a card's location and
 * owner in step with their own lists.
 */
using System;
using System.Linq;
using Handelabra.AeonsEnd.Engine.Model.Definitions;
using System.Collections.Generic;

namespace Handelabra.AeonsEnd.Engine.Model
{
    /// <summary>
    /// An entity model representing a single card instance in the game (Bolt, Lesser Imp, etc).
    /// 
    /// This class is extended by other entity model classes that have an effect on game state (PlayerCard, TurnOrderCard).
    /// </summary>
	[System.Serializable]
	public abstract class Card : DamageTarget
	{
		#region Private Fields

		/// <summary>
		/// Extra locations that hold the card at the same time as OwnerLocation. SetOwnerLocation
		/// appends to it in additional mode and clears it whenever the primary location changes.
		/// </summary>
		private List<Location> _additionalOwnerLocations;

		#endregion

		#region PropertyDefinitions

		public abstract CardDefinition CardDefinition { get; }

		#endregion

		#region Accessor Properties

		public Location OwnerLocation { get; private set; }

		public TurnTaker OwnerTurnTaker { get; private set; }

		public Location OwnerDeck { get; private set; }

		public Location OwnerDiscard { get; private set; }

		public int InstanceIdentifier {  get; private set;  }

		/// <summary>
		/// Shared by every Card instance and publicly settable. Each constructor takes its current
		/// value and then increments it. For example, if the count is 5, the new card gets
		/// InstanceIdentifier 5 and the count becomes 6.
		/// </summary>
		public static int InstanceIdentifierCount { get; set;  }

		public CardType CardType { get; private set; }

		public bool KnownOrdering { get; protected set;  }

		public bool KnownExistence { get; protected set;  }

		public IEnumerable<Location> AdditionalOwnerLocations { get { return _additionalOwnerLocations; } }

		/// <summary>
		/// Returns all of the location's a card could be at.
		/// </summary>
		public List<Location> OwnerLocations
		{
			// Builds a new list on each call, with the primary location first (left out when null)
			// followed by the additional ones. Location.AddCard walks this list to remove the card
			// from every place it currently sits.
			get
			{
				List<Location> locations = new List<Location>();

				if (OwnerLocation != null)
				{
					locations.Add(OwnerLocation);
				}
				if (AdditionalOwnerLocations != null)
				{
					locations.AddRange(AdditionalOwnerLocations);
				}

				return locations;
			}
		}

        public override string ToString()
        {
			return "[" + GetType().Name + ": OwnerLocation=" + OwnerLocation?.Identifier + ", OwnerTurnTaker=" + OwnerTurnTaker?.Identifier + "," +
				string.Format("{0}={1}, {2}={3}, {4}={5}, ", "OwnerDeck", OwnerDeck?.Identifier, "OwnerDiscard", OwnerDiscard?.Identifier, "InstanceIdentifier", InstanceIdentifier) +
				string.Format("{0}={1}, {2}={3}, {4}={5}, ", "InstanceIdentifierCount", InstanceIdentifierCount, "CardType", CardType, "KnownOrdering", KnownOrdering) +
				string.Format("{0}={1}, {2}=[{3}]]", "KnownExistence", KnownExistence, "AdditionalOwnerLocations", AdditionalOwnerLocations?.Select(l => l?.Identifier).ToCommaList());
        }

		/// <summary>
		/// Title of the card, from CardDefinition.
		/// </summary>
		public override string Title
		{
			get
			{
				return CardDefinition.Title;
			}
		}

		/// <summary>
		/// Expansion identifier of this card, from CardDefinition.
		/// </summary>
		public string ExpansionIdentifier
		{
			get
			{
				return CardDefinition.ExpansionIdentifier;
			}
		}

		public bool IsPlayerCard
		{
			get { return CardType == CardType.Player; }
		}

		public bool IsTurnOrderCard
		{
			get { return CardType == CardType.TurnOrder; }
		}

		public bool IsNemesisCard
		{
			get { return CardType == CardType.Nemesis; }
		}

		public IEnumerable<string> EffectBody
		{
			get { return CardDefinition.EffectBody; }
		}

		public IEnumerable<string> ShortEffectBody
		{
			get { return CardDefinition.ShortEffectBody; }
		}

		public string FlavorBody
		{
			get { return CardDefinition.FlavorBody; }
		}

		public string FlavorQuoteIdentifier
		{
			get { return CardDefinition.FlavorQuoteIdentifier; }
		}

		public string FlavorQuoteSpeaker
		{
			get { return CardDefinition.FlavorQuoteSpeaker; }
		}

		public string FlavorQuoteBody
		{
			get { return CardDefinition.FlavorQuoteBody; }
		}

		public bool IsInPlay
		{
			// Breaches count as in play alongside play areas. This reads OwnerLocation directly,
			// so it expects the card to have a location.
			get { return OwnerLocation.IsPlayArea || OwnerLocation.IsBreach; }
		}
		public bool IsInHand
		{
			get { return OwnerLocation.IsHand; }
		}

		/// <summary>
		/// How much this card costs in aether to play.
		/// </summary>
		public virtual int Cost
		{
			// Subclasses override this. The base card costs nothing.
			get { return 0; }
		}
		

		#endregion

		#region Constructors

		/// <summary>
		/// Registering with turnTaker first sets OwnerTurnTaker through TurnTaker.AddCard. The
		/// instance number is taken after that, and the additional-location list is created last.
		/// </summary>
		public Card(CardType cardType, TurnTaker turnTaker = null, Location deck = null, Location discard = null)
		{
			CardType = cardType;

			if (turnTaker != null)
			{
				turnTaker.AddCard(this);
			}

			SetOwnerDeckAndDiscard(deck, discard);

			InstanceIdentifier = InstanceIdentifierCount++;
			KnownOrdering = false;
			KnownExistence = false;
			_additionalOwnerLocations = new List<Location>();
		}

		#endregion

		#region Mutator Methods

		public void SetOwnerLocation(Location location, bool additionalOwnerLocation = false)
		{
			// Recreates the list if it is null before use.
			if (_additionalOwnerLocations == null)
			{
				_additionalOwnerLocations = new List<Location>();
			}

			// A normal move replaces the primary location and drops all extras, so the card ends
			// up in exactly one place. Location.RemoveCard passes null here, which leaves the card
			// with no location at all.
			if (!additionalOwnerLocation)
			{
				OwnerLocation = location;
				_additionalOwnerLocations.Clear();
			}
			else
			{
				// Additional mode leaves OwnerLocation untouched and only records the extra
				// location.
				_additionalOwnerLocations.Add(location);
			}
		}

		public void SetOwnerTurnTaker(TurnTaker turnTaker)
		{
			OwnerTurnTaker = turnTaker;
		}

		public void SetOwnerDeckAndDiscard(Location deck, Location discard)
		{
			OwnerDeck = deck;
			OwnerDiscard = discard;
		}

		public PlayerCard ToPlayerCard()
		{
			// Returns null for cards that are not PlayerCards.
			return this as PlayerCard;
		}

		public void SetKnownOrdering(bool knownValue)
		{
			KnownOrdering = knownValue;
		}

		public void SetKnownExistence(bool knownValue)
		{
			KnownExistence = knownValue;
		}

		public bool IsCardAtLocation(Location location)
		{
			// Matches either the primary location or any additional one. Passing null matches a
			// card that has no primary location.
			return OwnerLocation == location || (AdditionalOwnerLocations != null && AdditionalOwnerLocations.Contains(location));
		}

		#endregion

	}
}
