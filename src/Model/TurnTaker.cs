/*
 * Abstract base for each side that takes turns. Construction gives every turn taker its own Deck,
 * Discard and PlayArea with itself as owner, plus states from StateFactory. It also keeps a list
 * of owned cards that is separate from where those cards physically sit. AddCard and RemoveCard
 * keep each card's OwnerTurnTaker matching that list.
 */
using Handelabra.AeonsEnd.Engine.Model.Definitions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.AeonsEnd.Engine.Model
{
	[System.Serializable]
	public abstract class TurnTaker : DamageTarget
	{
		/// <summary>
		/// Ownership list, unrelated to the cards' current locations.
		/// </summary>
		List<Card> _cards;

		#region Abstract Properties
		public abstract TurnTakerDefinition TurnTakerDefinition { get; }
		#endregion

		#region Accessor Properties

		public IEnumerable<State> States { get; private set; }

		public Location Deck { get; private set; }

		public Location Discard { get; private set; }

		/// <summary>
		/// All cards that this TurnTaker has. Unregulated by current card locations.
		/// </summary>
		public IEnumerable<Card> OwnedCards { get { return _cards; } }

		public Game Game { get; private set; }

		/// <summary>
		/// Short story about this turn taker.
		/// </summary>
		public List<string> StoryBody
		{
			get { return TurnTakerDefinition.StoryBody; }
		}

		/// <summary>
		/// Let's any Location have this be it's owner.
		/// </summary>
		public Location PlayArea { get; private set; }

		public bool IsMage
		{
			get { return this is Mage; }
		}

		public bool IsNemesis
		{
			get { return this is Nemesis; }
		}

		public IEnumerable<string> AdditionalRulesBody
		{
			get { return TurnTakerDefinition.AdditionalRulesBody; }
		}

		#endregion

		#region Constructors
		/// <summary>
		/// Locations are created before StateFactory receives this, so the states can see them.
		/// </summary>
		public TurnTaker(Game game)
		{
			Game = game;
			Deck = new Location(this, LocationType.Deck);
			Discard = new Location(this, LocationType.Discard);
			PlayArea = new Location(this, LocationType.PlayArea);
			States = StateFactory.CreateStatesForTurnTaker(this);
			_cards = new List<Card>();
		}
		#endregion

		#region Mutator Methods

		public void AddCard(Card card)
		{
			if (card != null)
			{
				// Re-adding a card does not duplicate it, but its OwnerTurnTaker is still set.
				// This does not remove the card from a previous owner's list; Location.AddCard
				// does that before calling here.
				if (!_cards.Contains(card))
				{
					_cards.Add(card);
				}
				card.SetOwnerTurnTaker(this);
			}
			else
			{
				Log.Error("TurnTaker.AddCard() was called with a null card for " + Identifier + ".");
			}
		}

		public void RemoveCard(Card card)
		{
			if (card != null)
			{
				if (_cards.Contains(card))
				{
					_cards.Remove(card);
				}
				// Clears OwnerTurnTaker even when the card was not in this list.
				card.SetOwnerTurnTaker(null);
			}
			else
			{
				Log.Error("TurnTaker.RemoveCard() was called with a null card for " + Identifier + ".");
			}
		}

		protected void AddCardToLocationAndSetAsOwner(Card card, Location location, bool toBottom = false)
		{
			// The card is placed first and owned second. For PlayerCards placed in a mage's
			// location, Location.AddCard may already have transferred ownership, and the AddCard
			// call that follows then changes nothing.
			location.AddCard(card, toBottom);
			AddCard(card);
		}

		#endregion

		public override string ToString()
		{
			return string.Format("[{0}: {1}={2}, {3}={4},  {5}={6},  {7}={8}]", GetType().Name, "States", States.ToCommaList(), "Deck", Deck, "Discard", Discard, "OwnedCards", OwnedCards.ToCommaList());
		}
	}
}
