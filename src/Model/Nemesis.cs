using Handelabra.AeonsEnd.Engine.Model.Definitions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.AeonsEnd.Engine.Model
{
    /// <summary>
    /// The opponent turn taker. Its deck is stacked in tiers, and it may have a nemesis-specific
    /// deck (Tainted Jade pile, strike deck, etc.), extra targets and a token track.
    /// </summary>
    [Serializable]
    public class Nemesis : TurnTaker
    {
        #region Private Fields

        /// <summary>
        /// The definition is not saved with the game. Deserialize looks it up again by Identifier.
        /// </summary>
        [NonSerialized]
        private NemesisDefinition _nemesisDefinition;

        /// <summary>
        /// Set when the deck was built from given card identifiers; ShuffleTiers then keeps their
        /// order.
        /// </summary>
        private bool _hasFixedDeckOrder;

        private List<DamageTarget> _nemesisSpecificTargets;

        #endregion

        #region Accessor Properties

        public override string Title
        {
            get { return NemesisDefinition.Title; }
        }

        public override TurnTakerDefinition TurnTakerDefinition
        {
            get { return NemesisDefinition; }
        }

        /// <summary>
        /// Every nemesis card this nemesis owns, wherever it is: deck, discard, play, the
        /// nemesis-specific piles, or a mage's pile (a corruption keeps its nemesis owner).
        /// </summary>
        public IEnumerable<NemesisCard> NemesisCards
        {
            get { return OwnedCards.OfType<NemesisCard>(); }
        }

        /// <summary>
        /// The extra pile some nemeses have. Null when the definition has no nemesis-specific deck.
        /// </summary>
        public Location NemesisSpecificDeck { get; private set; }

        /// <summary>
        /// The discard of the nemesis-specific deck. Null exactly when NemesisSpecificDeck is.
        /// </summary>
        public Location NemesisSpecificDiscard { get; private set; }

        /// <summary>
        /// Extra damage targets the nemesis has gained during play (husks, etc.).
        /// </summary>
        public IEnumerable<DamageTarget> NemesisSpecificTargets { get { return _nemesisSpecificTargets; } }

        /// <summary>
        /// The nemesis token track (fury, Tainted Track, alignment, etc.). Starts at 0.
        /// </summary>
        public int Tokens { get; private set; }

        public bool IncreasedDifficulty { get; private set; }

        public int DifficultyLevel
        {
            get { return NemesisDefinition.DifficultyLevel; }
        }

        public IEnumerable<string> UnleashBody
        {
            get { return NemesisDefinition.UnleashBody; }
        }

        public IEnumerable<string> IncreasedDifficultyBody
        {
            get { return NemesisDefinition.IncreasedDifficultyBody; }
        }

        public string IncreasedDifficultyContext
        {
            get { return NemesisDefinition.IncreasedDifficultyContext; }
        }

        public IEnumerable<string> SetupBody
        {
            get { return NemesisDefinition.SetupBody; }
        }

        public string NemesisSpecificBoardTitle
        {
            get { return NemesisDefinition.NemesisSpecificBoardTitle; }
        }

        public IEnumerable<string> NemesisSpecificBoardBody
        {
            get { return NemesisDefinition.NemesisSpecificBoardBody; }
        }

        public string NemesisTokenTitle
        {
            get { return NemesisDefinition.NemesisTokenTitle; }
        }

        #endregion

        #region PropertyDefinitions

        private NemesisDefinition NemesisDefinition
        {
            get { return _nemesisDefinition; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// With nemesisCardIdentifiers the deck is exactly those cards, the first on top. Without
        /// them it is the nemesis's own cards plus mageCount + 1 random basic cards of each tier 1
        /// to 3, taken only from allowedBasicCardIdentifiers when that is given.
        /// </summary>
        public Nemesis(Game game, NemesisDefinition definition, int mageCount, IEnumerable<string> nemesisCardIdentifiers, bool increasedDifficulty, IEnumerable<string> allowedBasicCardIdentifiers) : base(game)
        {
            _nemesisDefinition = definition;
            // Identifier comes from the definition, and Deserialize later uses it to find that
            // definition again, so it must not change.
            Identifier = definition.Identifier;
            IncreasedDifficulty = increasedDifficulty;
            Tokens = 0;
            _nemesisSpecificTargets = new List<DamageTarget>();

            RegisterNemesisCardDefinitions();
            CreateNemesisDeck(mageCount, nemesisCardIdentifiers, allowedBasicCardIdentifiers);
            CreateNemesisSpecificDeck();
        }

        protected override void Deserialize()
        {
            base.Deserialize();
            _nemesisDefinition = DefinitionCache.GetNemesisDefinition(Identifier);
            // Must run before the nemesis cards are deserialized, since they look their
            // definitions up in the cache.
            RegisterNemesisCardDefinitions();
        }

        /// <summary>
        /// Cards from the nemesis file itself are not cached when it is loaded, so they are added
        /// here for NemesisCard.Deserialize to find them by Identifier.
        /// </summary>
        private void RegisterNemesisCardDefinitions()
        {
            foreach (NemesisCardDefinition nemesisCardDefinition in NemesisDefinition.NemesisCardDefinitions)
            {
                DefinitionCache.AddDefinition(nemesisCardDefinition);
            }
        }

        private void CreateNemesisDeck(int mageCount, IEnumerable<string> nemesisCardIdentifiers, IEnumerable<string> allowedBasicCardIdentifiers)
        {
            List<NemesisCardDefinition> deckDefinitions = new List<NemesisCardDefinition>();

            if (nemesisCardIdentifiers != null)
            {
                _hasFixedDeckOrder = true;
                foreach (string identifier in nemesisCardIdentifiers)
                {
                    NemesisCardDefinition nemesisCardDefinition = NemesisDefinition.NemesisDeckDefinitions.Where((NemesisCardDefinition d) => d.Identifier == identifier).FirstOrDefault();
                    if (nemesisCardDefinition != null)
                    {
                        deckDefinitions.Add(nemesisCardDefinition);
                    }
                    else
                    {
                        Log.Warning("Could not find NemesisCardDefinition with identifier " + identifier + " for " + Identifier + ".");
                    }
                }
            }
            else
            {
                _hasFixedDeckOrder = false;
                deckDefinitions.AddRange(NemesisDefinition.NemesisDeckDefinitions.Where((NemesisCardDefinition d) => d.NemesisIdentifier == Identifier));

                // Basic cards are those with no nemesis identifier.
                IEnumerable<NemesisCardDefinition> basicDefinitions = NemesisDefinition.NemesisDeckDefinitions.Where((NemesisCardDefinition d) => d.NemesisIdentifier == null);
                if (allowedBasicCardIdentifiers != null)
                {
                    basicDefinitions = basicDefinitions.Where((NemesisCardDefinition d) => allowedBasicCardIdentifiers.Contains(d.Identifier));
                }

                int basicCardsPerTier = mageCount + 1;
                for (int tier = 1; tier <= 3; tier++)
                {
                    List<NemesisCardDefinition> tierDefinitions = basicDefinitions.Where((NemesisCardDefinition d) => d.Tier == tier).ToList();
                    if (tierDefinitions.Count < basicCardsPerTier)
                    {
                        Log.Warning("Only " + tierDefinitions.Count + " basic nemesis cards of tier " + tier + " are available, but " + basicCardsPerTier + " are needed.");
                    }

                    // Each pick comes from Game.RNG, so the same seed chooses the same cards.
                    for (int i = 0; i < basicCardsPerTier && tierDefinitions.Count > 0; i++)
                    {
                        NemesisCardDefinition chosenDefinition = tierDefinitions[Game.RNG.Next(tierDefinitions.Count)];
                        tierDefinitions.Remove(chosenDefinition);
                        deckDefinitions.Add(chosenDefinition);
                    }
                }
            }

            foreach (NemesisCardDefinition nemesisCardDefinition in deckDefinitions)
            {
                NemesisCard card = new NemesisCard(nemesisCardDefinition, this, Deck, Discard);
                // Each card goes to the bottom, so the first definition ends up on top.
                AddCardToLocationAndSetAsOwner(card, Deck, true);
            }
        }

        private void CreateNemesisSpecificDeck()
        {
            if (NemesisDefinition.NemesisSpecificDeckCardDefinitions != null)
            {
                NemesisSpecificDeck = new Location(this, NemesisDefinition.NemesisSpecificLocationType, NemesisDefinition.NemesisSpecificDeckTitle, NemesisDefinition.NemesisSpecificDeckIdentifier);
                NemesisSpecificDiscard = new Location(this, LocationType.Discard, NemesisDefinition.NemesisSpecificDeckTitle + " Discard", NemesisDefinition.NemesisSpecificDeckIdentifier + "Discard");

                foreach (NemesisCardDefinition nemesisCardDefinition in NemesisDefinition.NemesisSpecificDeckCardDefinitions)
                {
                    NemesisCard card = new NemesisCard(nemesisCardDefinition, this, NemesisSpecificDeck, NemesisSpecificDiscard);
                    AddCardToLocationAndSetAsOwner(card, NemesisSpecificDeck, true);
                }
            }
        }

        #endregion

        #region Mutator Methods

        /// <summary>
        /// Shuffles each tier of the deck on its own and stacks them, lowest tier on top. A deck
        /// built from given card identifiers keeps its order.
        /// </summary>
        public void ShuffleTiers(System.Random rng)
        {
            if (!_hasFixedDeckOrder)
            {
                List<NemesisCard> deckCards = Deck.Cards.OfType<NemesisCard>().ToList();
                foreach (int tier in deckCards.Select((NemesisCard c) => c.Tier).Distinct().OrderBy((int t) => t))
                {
                    List<NemesisCard> tierCards = deckCards.Where((NemesisCard c) => c.Tier == tier).ToList();
                    tierCards.Shuffle(rng);
                    // Lower tiers are moved to the bottom first, so each higher tier ends up
                    // beneath them.
                    foreach (NemesisCard card in tierCards)
                    {
                        Deck.SetBottomCard(card);
                    }
                }
            }
        }

        public void AdjustTokens(int delta)
        {
            Tokens += delta;
        }

        public void AddNemesisSpecificTarget(DamageTarget damageTarget)
        {
            _nemesisSpecificTargets.Add(damageTarget);
        }

        public void RemoveNemesisSpecificTarget(DamageTarget damageTarget)
        {
            _nemesisSpecificTargets.Remove(damageTarget);
        }

        #endregion

        public override string ToString()
        {
            return "[" + GetType().Name + ": " + string.Format("{0}={1}, {2}={3}, ", "Tokens", Tokens, "IncreasedDifficulty", IncreasedDifficulty) + string.Format("{0}={1}, {2}={3}, ", "NemesisSpecificDeck", NemesisSpecificDeck, "NemesisSpecificDiscard", NemesisSpecificDiscard) + "NemesisSpecificTargets=" + NemesisSpecificTargets.ToCommaList() + "]";
        }
    }
}
