/*
 * Player-side turn taker built from a MageDefinition. The constructor creates the hand, an
 * optional mage-specific location and a breach area holding one Breach per breach definition. It
 * then deals the starting cards into the hand and the deck. Aether is stored as a list of
 * individual units, each carrying its own type restrictions, and spending picks units in an order
 * that uses up restricted ones first. Because the definition is not serialized, Deserialize
 * reloads it by Identifier and reattaches each breach's definition.
 */
using Handelabra.AeonsEnd.Engine.Model.Definitions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.AeonsEnd.Engine.Model
{
	[System.Serializable]
	public class Mage : TurnTaker
	{
		#region Private Fields

		/// <summary>
		/// Excluded from serialization, so it is null after deserializing until Deserialize reloads
		/// it. Title, the Ability properties and the breach setup all read it.
		/// </summary>
		[NonSerialized]
		private MageDefinition _mageDefinition;

		/// <summary>
		/// One element per unit of aether, so the list's count is the amount available.
		/// </summary>
		private List<Aether> _aether;
		/// <summary>
		/// Records the cards created at setup, independently of where those cards are now.
		/// </summary>
		private List<PlayerCard> _startingHandPlayerCards;
		private List<PlayerCard> _startingDeckPlayerCards;

		#endregion

		#region Accessor Properties

        public int MageNumber { get; private set; }

        public IEnumerable<Aether> Aether { get { return _aether; } }

		public int Charges { get; private set; }

		public Location Hand { get; private set; }

		public Location BreachArea { get; private set; }

		public Location MageSpecificLocation { get; private set; }

		public IEnumerable<PlayerCard> StartingHandPlayerCards { get { return _startingHandPlayerCards; } }

		public IEnumerable<PlayerCard> StartingDeckPlayerCards { get { return _startingDeckPlayerCards; } }

		public override string Title
		{
			get { return MageDefinition.Title; }
		}

		/// <summary>
		/// A secondary name for the Mage Card (Mage of War, etc.).
		/// </summary>
		public string Subtitle
		{
			get { return MageDefinition.Subtitle; }
		}

		/// <summary>
		/// The title of the Mage's ability (Charge Up, etc.).
		/// </summary>
		public string AbilityTitle
		{
			get { return MageDefinition.AbilityTitle; }
		}

		/// <summary>
		/// The main body of text for the Mage's ability (e.g. "Draw a card. Gain 1[charge]...")
		/// </summary>
		public IEnumerable<string> AbilityBody
		{
			get { return MageDefinition.AbilityBody; }
		}

		/// <summary>
		/// The footnote of the Mage' ability. Usually has some minor wording changes that have been updated
		/// (e.g. "If you spent 5[aether] this turn, do not gain 2[charge].").
		/// </summary>
		public string AbilityFootnote
		{
			get { return MageDefinition.AbilityFootnote; }
		}

		public AbilityTiming AbilityTiming
		{
			get { return MageDefinition.AbilityTiming; }
		}

		public int AbilityRequiredCharges
		{
			get { return MageDefinition.AbilityRequiredCharges; }
		}

		public override TurnTakerDefinition TurnTakerDefinition
		{
			get { return MageDefinition; }
		}

		/// <summary>
		/// The breaches belonging to this Mage.
		/// </summary>
		public IEnumerable<Breach> Breaches
		{
			// Casts every sublocation to Breach. CreateBreaches adds only Breach objects to the
			// breach area.
			get { return BreachArea.SubLocations.Cast<Breach>(); }
		}

		public IEnumerable<PlayerCard> PlayerCards
		{
			// Assumes every owned card is a PlayerCard.
			get { return OwnedCards.Cast<PlayerCard>(); }
		}

		#endregion

		#region PropertyDefinitions

		private MageDefinition MageDefinition
		{
			get { return _mageDefinition; }
		}

		#endregion

		#region Constructors

		/// <summary>
		/// The base constructor has already created Deck, Discard and PlayArea, and the Hand is
		/// created next. This order matters because CreateStartingCards passes Deck and Discard to
		/// each card and places cards into Hand and Deck.
		/// </summary>
		public Mage(Game game, MageDefinition mageDefinition, int mageNumber) : base(game)
		{
			_mageDefinition = mageDefinition;
			Identifier = mageDefinition.Identifier;
			_aether = new List<Aether>();
			Charges = 0;
			MageNumber = mageNumber;

			Hand = new Location(this, LocationType.Hand);
			if (_mageDefinition.MageSpecificLocationType != null)
			{
				MageSpecificLocation = new Location(this, 
					                                       _mageDefinition.MageSpecificLocationType.Value, 
					                                       _mageDefinition.MageSpecificLocationTitle,
				                                       _mageDefinition.MageSpecificLocationIdentifier);
			}
			CreateBreaches();
			CreateStartingCards();
		}

		// needs to assign breach definitions
		protected override void Deserialize()
		{
			_mageDefinition = DefinitionCache.GetMageDefinition(Identifier);

			foreach (Breach breach in Breaches)
			{
				// Breaches are matched to definitions by Identifier. When no definition matches,
				// an error is logged and the breach keeps no definition.
				BreachDefinition breachDefinition = MageDefinition.BreachDefinitions.Where((BreachDefinition bd) => bd.Identifier == breach.Identifier).FirstOrDefault();

				if (breachDefinition != null)
				{
					breach.SetDefinition(breachDefinition);
				}
				else
				{
					Log.Error(Identifier + " was unable to assign "+ breach.Identifier + " its BreachDefinition.");
				}
			}
		}


		private void CreateBreaches()
		{
			BreachArea = new Location(this, LocationType.BreachArea, "Breach Area");
			foreach (BreachDefinition breachDefinition in MageDefinition.BreachDefinitions)
			{
				// The starting rotation comes from the definition, looked up by the breach's
				// identifier. AddSubLocation then sets the breach area as the breach's owner.
				Breach b = new Breach(breachDefinition, BreachArea, MageDefinition.GetInitialRotationOfBreach(breachDefinition.Identifier));
				BreachArea.AddSubLocation(b);
			}
		}

		private void CreateStartingCards()
		{
			_startingHandPlayerCards = new List<PlayerCard>();
			foreach (PlayerCardDefinition playerCardDefinition in MageDefinition.StartingHandDefinitions)
			{
				PlayerCard card = new PlayerCard(playerCardDefinition, this, Deck, Discard, false);
				// Each card is inserted at the bottom, so the first definition ends up on top. For
				// example, definitions A, B and C leave the list as [C, B, A], which makes TopCard
				// A.
				AddCardToLocationAndSetAsOwner(card, Hand, true);
				_startingHandPlayerCards.Add(card);
			}

			_startingDeckPlayerCards = new List<PlayerCard>();
			foreach (PlayerCardDefinition playerCardDefinition in MageDefinition.StartingDeckDefinitions)
			{
				PlayerCard card = new PlayerCard(playerCardDefinition, this, Deck, Discard, false);
				AddCardToLocationAndSetAsOwner(card, Deck, true);
				_startingDeckPlayerCards.Add(card);
			}
		}

		#endregion

		#region Mutator Methods

		/// <summary>
		/// Adds one Aether unit per point, each carrying the same aetherTypes. An amount of zero or
		/// less adds nothing.
		/// </summary>
		public void AddAether(int amount, IEnumerable<AetherType> aetherTypes = null)
		{
			for (int i = 0; i < amount; i++)
			{
				_aether.Add(new Aether(aetherTypes, null));
			}
		}

		/// <summary>
		/// Does nothing when the amount is zero or less. Without purposes, only unrestricted units
		/// can be spent. When the pool is short, a warning is logged and whatever is available is
		/// spent. For example, asking for 3 with 2 eligible units removes those 2.
		/// </summary>
		public void SpendAether(int amount, IEnumerable<AetherType> purposes)
		{
			if (amount > 0)
			{
				List<Aether> aetherPool = null;

				if (purposes != null && purposes.Any())
				{
					aetherPool = GetOrderedAetherForAetherType(purposes).ToList();
				}
				else
				{
					aetherPool = Aether.Where(a => !a.IsRestricted).ToList();
				}

				int amountToRemove = Math.Min(amount, aetherPool.Count());

				if (amountToRemove < amount)
				{
					Log.Warning("Tried to spend more Aether than " + Title + " had to spend (based on restrictions).");
				}

				RemoveAether(amountToRemove, aetherPool);
			}
		}

		/// <summary>
		/// Builds the spending order in three passes: units that must be spent on one of the
		/// purposes, then restricted units usable for a purpose, then unrestricted units. For
		/// example, with purpose X, a must-spend-on-X unit u1, a restricted unit u2 usable on X and
		/// a free unit u3, the order is [u1, u2, u3], so spending 2 removes u1 and u2.
		/// </summary>
		private IEnumerable<Aether> GetOrderedAetherForAetherType(IEnumerable<AetherType> purposes)
		{
			// Check to see if any are MustBeSpentOn for this purpose.
			// Then any that aren't restricted.
			// Then restricted ones.

			List<Aether> result = new List<Aether>();

			foreach (AetherType purpose in purposes)
			{
				// A unit that must be spent on several of the purposes is listed once.
				result.AddRange(Aether.Where(a => !result.Contains(a) && a.MustBeSpentOnAetherType(purpose)));
			}

			foreach (AetherType purpose in purposes)
			{
				result.AddRange(Aether.Where(a => !result.Contains(a) && a.CanBeSpentOnAetherType(purpose) && a.IsRestricted));
			}

			result.AddRange(Aether.Where(a => !a.IsRestricted));

			return result;
		}
		
		/// <summary>
		/// Removes the first amount entries of the pool from the mage's aether. SpendAether clamps
		/// amount to the pool size before calling this.
		/// </summary>
		private void RemoveAether(int amount, IEnumerable<Aether> aetherPool)
		{
			List<Aether> aether = aetherPool.ToList();
			for (int i = 0; i < amount; i++)
			{
				Aether removedAether = aether.ElementAt(i);
				_aether.Remove(removedAether);
			}
		}

		public void ResetAether()
		{
			// Drops all held aether by replacing the list.
			_aether = new List<Aether>();
		}

		public void SetCharges(int newChargeValue)
		{
			// Stores the value as given, with no bounds applied.
			Charges = newChargeValue;
		}

		#endregion

		#region Controller Methods

		public IEnumerable<Card> GetAllCards()
		{
			// Union drops duplicates, so a card that is both owned and located here appears once.
			// Cards in MageSpecificLocation are included only when they are also owned.
			return OwnedCards.Union(Deck.Cards.Union(Discard.Cards).Union(Hand.Cards).Union(PlayArea.Cards).Union(Breaches.SelectMany(b => b.Cards)));
		}

		#endregion

		public override string ToString()
		{
			return "[" + GetType().Name + ": " + string.Format("{0}={1}, {2}={3}, ", "MageNumber", MageNumber, "Aether", Aether.ToCommaList()) + string.Format("{0}={1}, {2}={3}, {4}={5}, ", "Charges", Charges, "Hand", Hand, "BreachArea", BreachArea) + "StartingHandPlayerCards=" + StartingHandPlayerCards.ToCommaList()+  ", StartingDeckPlayerCards=" + StartingDeckPlayerCards.ToCommaList() + "]";
		}

	}
}
