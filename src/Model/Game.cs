using StackTrace = System.Diagnostics.StackTrace;
using DateTime = System.DateTime;
using Random = System.Random;
using Handelabra.AeonsEnd.Engine.Model.Definitions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using static Handelabra.AeonsEnd.Engine.Model.Constants;

namespace Handelabra.AeonsEnd.Engine.Model
{
    /// <summary>
    /// The representation of the game itself, this class will hold the Mage TurnTakers, 
    /// Breaches, and most specifically Cards of the game.
    /// </summary>
    [Serializable]
    public partial class Game : BaseModel, IDeserializationCallback
    {
        public static int CurrentModelVersion;

        /// <summary>
        /// The journal of the game.
        /// </summary>
        public Journal Journal { get; private set; }

        /// <summary>
        /// The game for this state has a list of turnTakers.
        /// </summary>
        private List<TurnTaker> _turnTakers;
        public IEnumerable<TurnTaker> TurnTakers { get { return _turnTakers; } }
        /// <summary>
        /// The game for this state has a current turn taker who should do the next thing.
        /// </summary>
        public TurnTaker TurnTaker { get; private set; }
        /// <summary>
        /// The current state of the game.
        /// </summary>
        public State State { get; private set; }
        /// <summary>
        /// The supply area is filled with card piles.
        /// </summary>
        public Location SupplyArea { get; private set; }
        /// <summary>
        /// The gravehold damage target.
        /// </summary>
        public DamageTarget Gravehold { get; private set; }
        /// <summary>
        /// The game has a random number generator that must be stored in order to ensure that the
        /// same random numbers are always present at certain times, such as when computing turn order,
        /// and when shuffling decks.
        /// </summary>
        public Random RNG { get; private set; }
        /// <summary>
        /// In order to be able to re-start the match exactly as it was the first time, the initial random number
        /// generator must be stored.
        /// </summary>
        public Random InitialRNG { get; private set; }
        /// <summary>
        /// The seed used to create the random number generators.
        /// </summary>
        public int? RandomSeed { get; private set; }
        /// <summary>
        /// The ending result, once the game is over.
        /// </summary>
        public EndingResult? GameOverEndingResult { get; private set; }
        /// <summary>
        /// The setup state
        /// </summary>
        public State GameSetupState { get; private set; }
        /// <summary>
        /// The state used to determine the next turn.
        /// </summary>
        public State DetermineNextTurnState { get; private set; }
        public int TurnIndex { get; private set; }
        public State OverrideNextState { get; private set; }
        /// <summary>
        /// The turn order deck.
        /// </summary>
        public Location TurnOrderDeck { get; private set; }
        /// <summary>
        /// The turn order discard pile.
        /// </summary>
        public Location TurnOrderDiscard { get; private set; }
        public Location OutOfGame { get; private set; }
        public string ViewData { get; set; }
        public Location RevealArea { get; private set; }
        public Difficulty GameDifficulty { get; private set; }
        public int SavedAchievementSupportVersion { get; private set; }
        public int InitialSupplyGemCount { get; private set; }
        public int InitialSupplySpellCount { get; private set; }
        public int InitialSupplyRelicCount { get; private set; }
        private List<string> _allowedSupplyIdentifiers;
        public IEnumerable<string> AllowedSupplyIdentifiers { get { return _allowedSupplyIdentifiers; } }
        public IEnumerable<string> NemesisCardIdentifiers { get; private set; }

        /// <summary>
        /// Whether the game has an ending result.
        /// </summary>
        public bool IsGameOver { get { return this.GameOverEndingResult != null; } }

        /// <summary>
        /// The mage turn takers.
        /// </summary>
        public IEnumerable<Mage> Mages { get { return this.TurnTakers.Where(tt => tt.IsMage).Cast<Mage>(); } }
        /// <summary>
        /// The number of mages.
        /// </summary>
        public int NumberOfMages { get { return this.Mages.Count(); } }
        /// <summary>
        /// The nemesis turn taker.
        /// </summary>
        public Nemesis Nemesis { get { return this.TurnTakers.Where(tt => tt.IsNemesis).Cast<Nemesis>().First(); } }

        /// <summary>
        /// Start with the card supply, add nemesis specific supply.
        /// </summary>
        public IEnumerable<PlayerCard> SupplyCards
        {
            get
            {
                var supplyCards = SupplyArea.SubLocations.SelectMany(l => l.Cards).Cast<PlayerCard>();

                if (this.Nemesis.NemesisSpecificDeck != null)
                {
                    // Union drops duplicates, so a card present in both sources is listed once.
                    supplyCards = supplyCards.Union(this.Nemesis.NemesisSpecificDeck.Cards.Where(c => c.IsPlayerCard).Cast<PlayerCard>());
                }
                
                return supplyCards;
            }
        }

        public IEnumerable<Location> GameLocations
        {
            get
            {
                return new Location[]
                {
                    SupplyArea,
                    TurnOrderDeck,
                    TurnOrderDiscard
                };
            }
        }

        /// <summary>
        /// Nemesis cards, player cards and turn order cards.
        /// </summary>
        public IEnumerable<Card> Cards { get { return NemesisCards.Cast<Card>().Union(PlayerCards).Union(TurnOrderCards); } }
        public IEnumerable<NemesisCard> NemesisCards { get { return this.Nemesis.NemesisCards; } }

        /// <summary>
        /// Cards inside of all of the Mage decks.
        /// </summary>
        public IEnumerable<PlayerCard> MageCards { get { return Mages.SelectMany(m => m.PlayerCards); } }

        /// <summary>
        /// Supply cards together with the cards belonging to the mages.
        /// </summary>
        public IEnumerable<PlayerCard> PlayerCards { get { return this.SupplyCards.Union(this.MageCards); } }

        /// <summary>
        /// Turn order cards in the deck, the discard and the reveal area.
        /// </summary>
        public IEnumerable<TurnOrderCard> TurnOrderCards { get { return this.TurnOrderDeck.Cards.Union(this.TurnOrderDiscard.Cards).Union(this.RevealArea.Cards.Where(cc => cc.IsTurnOrderCard)).Cast<TurnOrderCard>(); } }

        /// <summary>
        /// The title is fixed and does not depend on game state.
        /// </summary>
        public override string Title { get { return "Game"; } }
        /// <summary>
        /// Save out the current Game model version used for serialization so when we deserialize we can 
        /// do any version-based model conversion
        /// </summary>
        public int SavedModelVersion { get; private set; }
        /// <summary>
        /// Recreate a new Game instance from the current.
        /// </summary>
        /// <param name="game">The Game instance from which to create a new game.</param>
        /// <param name="useSameRandomizer">If true, use the same randomnes from the initial.</param>
        public Game(Game game, bool useSameRandomizer, IEnumerable<string> allowedBasicCardIdentifiers = null,
            IEnumerable<string> allowedSupplyIdentifiers = null)
        {
            // The new game gets a fresh copy of the initial generator, seeded alike, so each replay
            // repeats the first match rather than continuing from the current random state.
            var randomizer = useSameRandomizer ? new Random(game.RandomSeed.Value) : null;

            // Distinct stops duplicate piles from being copied.
            CreateGame(game.Nemesis.Identifier, game.Mages.Select(m => m.Identifier), game.GetSupplyPileLocations().Select(l=>l.Identifier).Distinct(),
                game.RandomSeed, game.NemesisCardIdentifiers, game.GameDifficulty, randomizer,
                    allowedBasicCardIdentifiers, allowedSupplyIdentifiers);
        }
        /// <summary>
        /// Create a new Game with the appropriate Nemesis, Mages, Supply Identifiers, optional random seed, and nemesis card identifiers.
        /// </summary>
        public Game(string nemesisIdentifier, IEnumerable<string> mageIdentifiers, IEnumerable<string> supplyIdentifiers,
            int? randomSeed = null, IEnumerable<string> nemesisCardIdentifiers = null, Difficulty? difficulty = null, Random randomizer = null,
            IEnumerable<string> allowedBasicCardIdentifiers = null, IEnumerable<string> allowedSupplyIdentifiers = null)
        {
            CreateGame(nemesisIdentifier, mageIdentifiers, supplyIdentifiers, randomSeed, nemesisCardIdentifiers, difficulty, randomizer,
                    allowedBasicCardIdentifiers, allowedSupplyIdentifiers);
        }
        /// <summary>
        /// Create a new game.
        /// </summary>
        private void CreateGame(string nemesisIdentifier, IEnumerable<string> mageIdentifiers, IEnumerable<string> supplyIdentifiers,
            int? randomSeed = null, IEnumerable<string> nemesisCardIdentifiers = null, Difficulty? difficulty = null, Random randomizer = null,
            IEnumerable<string> allowedBasicCardIdentifiers = null, IEnumerable<string> allowedSupplyIdentifiers = null)
        {
            this.SavedModelVersion = CurrentModelVersion;
            this.SavedAchievementSupportVersion = 3;
            this.NemesisCardIdentifiers = nemesisCardIdentifiers?.ToList();

            // reset this counter at the start of every game so that instance IDs for specific instances of cards are
            // predictable across all games
            Card.InstanceIdentifierCount = 0;

            if (randomizer != null)
            {
                // Throws if a randomizer is passed with a null seed. The seed is kept so that this
                // game can be restarted in turn.
                RandomSeed = randomSeed;
                InitialRNG = new Random(randomSeed.Value);
                // The supplied randomizer is used as is, without reseeding, so any draws already
                // taken from it are not repeated.
                RNG = randomizer;
            }
            else
            {
                if (randomSeed == null)
                    randomSeed = (int)DateTime.Now.ToFileTimeUtc();

                RandomSeed = randomSeed;
                // Two generators with the same seed: RNG advances during play, while InitialRNG
                // stays unused here so a restart can replay the same sequence.
                RNG = new Random(randomSeed.Value);
                InitialRNG = new Random(randomSeed.Value);
            }

            this.Journal = new Journal();

            // With no difficulty given, Veteran is used. Its integer value indexes the life
            // modifier tables below.
            GameDifficulty = difficulty != null ? difficulty.Value : Difficulty.Veteran;

            bool increasedDifficulty = false;
            // Only Expert and Extinction pass the increasedDifficulty flag to the nemesis.
            if (this.GameDifficulty == Difficulty.Expert || this.GameDifficulty == Difficulty.Extinction)
            {
                increasedDifficulty = true;
            }

            if (allowedSupplyIdentifiers != null)
            {
                this._allowedSupplyIdentifiers = allowedSupplyIdentifiers.ToList();
            }

            // Order matters here. The nemesis must exist before the mages are added and before the
            // turn order deck is built, because both read Nemesis and Mages from _turnTakers.
            CreateLocations();
            CreateGravehold();
            CreateGameStates();

            // The mage count is taken from the identifiers, not from the mages actually created,
            // so an unknown mage identifier still counts toward nemesis setup.
            CreateNemesis(nemesisIdentifier, mageIdentifiers.Count(), nemesisCardIdentifiers, increasedDifficulty, allowedBasicCardIdentifiers);
            CreateMages(mageIdentifiers);

            CreateTurnOrderDeckDiscard();
            CreateSupply(supplyIdentifiers);
        }

        /// <summary>
        /// Create the game-setup specific locations, not the supply or turn order ones (those are specific).
        /// </summary>
        private void CreateLocations()
        {
            OutOfGame = new Location(this, LocationType.OutOfGame, "Out of Game");
            RevealArea = new Location(this, LocationType.RevealArea, "Reveal Area");
        }

        /// <summary>
        /// Create the gravehold damage target, with its life adjusted for difficulty.
        /// </summary>
        private void CreateGravehold()
        {
            int diffIndex = (int)this.GameDifficulty;
            // Base life is 30 plus a per-difficulty modifier. For example, a modifier of -5 gives
            // 25. The modifier table must have an entry for every Difficulty value.
            int graveholdLife = (30 + VariableDifficultyGraveholdLifeModifier[diffIndex]);

            Gravehold = new DamageTarget();
            Gravehold.SetMaxLife(graveholdLife);
            Gravehold.SetLife(graveholdLife);
            Gravehold.SetIdentifier("Gravehold");
            Gravehold.SetTitle("Gravehold");
        }

        /// <summary>
        /// Create the game setup and determine next turn states.
        /// </summary>
        private void CreateGameStates()
        {
            GameSetupState = new State(null, PhaseType.GameSetup, StateType.GameSetup, "Game Setup");

            DetermineNextTurnState = new State(null, PhaseType.DetermineNextTurn, StateType.DetermineNextTurn,
                "Determine Next Turn");
        }

        /// <summary>
        /// Create the nemesis, optionally higher tier cards.
        /// </summary>
        private void CreateNemesis(string nemesisIdentifier, int mageCount, IEnumerable<string> nemesisCardIdentifiers, Boolean increasedDifficulty, IEnumerable<string> allowedBasicCardIdentifiers)
        {
            // The turn taker list is created here, so CreateMages must run after this method.
            _turnTakers = new List<TurnTaker>();

            NemesisDefinition nemDef = FindDefinitionByIdentifier<NemesisDefinition>(nemesisIdentifier);

            if (nemDef != null)
            {
                var nemesis = new Nemesis(this, nemDef, mageCount, nemesisCardIdentifiers, increasedDifficulty, allowedBasicCardIdentifiers);

                int diffIndex = (int)this.GameDifficulty;

                int life = (nemesis.TurnTakerDefinition.MaxLife + VariableDifficultyNemesisLifeModifier[diffIndex]);
                nemesis.SetMaxLife(life);
                nemesis.SetLife(life);
                // Tier shuffling consumes RNG before the turn order deck is shuffled, so changing
                // this order changes every replay from the same seed.
                nemesis.ShuffleTiers(RNG);

                _turnTakers.Add(nemesis);
            }
            else
            {
                // An unknown nemesis only logs an error. Any later use of Nemesis then throws,
                // because First() finds no element.
                Log.Error("Could not find NemesisDefinition with identifier: " + nemesisIdentifier);
            }
        }

        /// <summary>
        /// Create all the mages, with their life adjusted for difficulty.
        /// </summary>
        private void CreateMages(IEnumerable<string> mageIdentifiers)
        {
            // Seats are 1-based and advance even when a definition is missing, so the seats of
            // later mages keep their position in the input.
            int seatIndex = 1;
            foreach (string mageIdentifier in mageIdentifiers)
            {
                MageDefinition mageDef = FindDefinitionByIdentifier<MageDefinition>(mageIdentifier);

                if (mageDef != null)
                {
                    var mage = new Mage(this, mageDef, seatIndex);

                    foreach (var breach in mage.Breaches)
                    {
                        // Breaches start at their initial rotation before the game begins.
                        breach.SetCurrentRotation(breach.InitialRotation);
                    }

                    int diffIndex = (int)this.GameDifficulty;

                    var life = (mage.TurnTakerDefinition.MaxLife + VariableDifficultyMageLifeModifier[diffIndex]);
                    mage.SetMaxLife(life);
                    mage.SetLife(life);
                    _turnTakers.Add(mage);
                }
                else
                {
                    Log.Error(string.Format("Could not find MageDefinition with identifier: {0}", mageIdentifier));
                }
                seatIndex++;
            }
        }

        /// <summary>
        /// The turn order cards simply tell the game what order to go in, they're in a shuffle deck.
        /// </summary>
        private void CreateTurnOrderDeckDiscard()
        {
            TurnOrderDeck = new Location(this, LocationType.Deck, "Turn Order Deck");
            TurnOrderDiscard = new Location(this, LocationType.Discard, "Turn Order Discard");

            // Throws if no mage was created. With more than four mages, only mage one and the
            // nemesis get cards.
            this.AddTurnOrderCards(TurnOrder.MageOne, Mages.ElementAt(0), 1);
            // Every mage count gives four mage-side cards plus two nemesis cards, six in total.
            // One mage gets four MageOne cards, and two mages get two cards each. Three mages
            // share a Wild card.
            if (this.NumberOfMages == 1)
            {
                this.AddTurnOrderCards(TurnOrder.MageOne, Mages.ElementAt(0), 1);
                this.AddTurnOrderCards(TurnOrder.MageOne, Mages.ElementAt(0), 2);
            }
            else if (this.NumberOfMages == 2)
            {
                this.AddTurnOrderCards(TurnOrder.MageTwo, Mages.ElementAt(1), 1);
                this.AddTurnOrderCards(TurnOrder.MageOne, Mages.ElementAt(0), 1);
                this.AddTurnOrderCards(TurnOrder.MageTwo, Mages.ElementAt(1), 1);
            }
            else if (this.NumberOfMages == 3)
            {
                this.AddTurnOrderCards(TurnOrder.MageTwo, Mages.ElementAt(1), 1);
                this.AddTurnOrderCards(TurnOrder.MageThree, Mages.ElementAt(2), 1);
                this.AddTurnOrderCards(TurnOrder.Wild, null, 1);
            }
            else if (this.NumberOfMages == 4)
            {
                this.AddTurnOrderCards(TurnOrder.MageTwo, Mages.ElementAt(1), 1);
                this.AddTurnOrderCards(TurnOrder.MageThree, Mages.ElementAt(2), 1);
                this.AddTurnOrderCards(TurnOrder.MageFour, Mages.ElementAt(3), 1);
            }
            this.AddTurnOrderCards(TurnOrder.Nemesis, this.Nemesis, 2);

            // The shuffle draws from RNG after the nemesis tier shuffle, so a given seed yields
            // the same turn order.
            this.TurnOrderDeck.ShuffleCards(this.RNG);
        }

        /// <summary>
        /// Add turn order cards to the turn order deck.
        /// </summary>
        private void AddTurnOrderCards(TurnOrder turnOrder, TurnTaker turnTaker, int numberOfTimes)
        {
            for (int i = 0; i < numberOfTimes; i++)
            {
                var card = new TurnOrderCard(turnOrder, turnTaker, this.TurnOrderDeck, this.TurnOrderDiscard);
                this.TurnOrderDeck.AddCard(card);
            }
        }

        /// <summary>
        /// Create the supply piles from the supply identifiers.
        /// </summary>
        private void CreateSupply(IEnumerable<string> supplyIdentifiers)
        {
            int requiredSupplyCards = 9;
            // A pile count other than 9 only logs a warning; the supply is still built.
            if (supplyIdentifiers.Count() != requiredSupplyCards)
            {
                Log.Warning($"There should only be {requiredSupplyCards} supply piles, but {supplyIdentifiers.Count()} supplyIdentifiers were provided.");
            }

            InitialSupplyGemCount = 0;
            InitialSupplySpellCount = 0;
            InitialSupplyRelicCount = 0;

            SupplyArea = new Location(this, LocationType.SupplyArea, "Supply Area");
            // Unknown identifiers are dropped, and duplicate identifiers make duplicate piles.
            // Piles are sorted by type name, then cost, then title, so the layout does not depend
            // on input order.
            foreach (var def in (from i in supplyIdentifiers select DefinitionCache.GetPlayerCardDefinition(i)).Where(d => d != null).OrderBy(d => d.PlayerCardType.ToString()).ThenBy(d => d.Cost).ThenBy(d => d.Title))
            {
                // Types other than Gem, Spell or Relic get a pile but are not counted.
                if(def.PlayerCardType == PlayerCardType.Gem) { InitialSupplyGemCount++; }
                else if(def.PlayerCardType == PlayerCardType.Spell) { InitialSupplySpellCount++; }
                else if(def.PlayerCardType == PlayerCardType.Relic) { InitialSupplyRelicCount++; }
                // The pile takes the definition identifier, which the copy constructor reads back
                // through GetSupplyPileLocations.
                Location supplyPile = new Location(SupplyArea, LocationType.SupplyPile, def.Title + " Supply", def.Identifier);
                SupplyArea.AddSubLocation(supplyPile);


                // there are seven copies of every Gem card and five of everything else
                int supplySize;
                if (def.PlayerCardType == PlayerCardType.Gem)
                {
                    supplySize = 7;
                }
                else
                {
                    supplySize = 5;
                }

                for (int i = 0; i < supplySize; i++)
                {
                    // Supply cards have no owner until they are gained.
                    var card = new PlayerCard(def, owner: null);
                    supplyPile.AddCard(card);
                }
            }
        }

        /// <summary>
        /// Restores what the save leaves out, such as definitions, on every model once the whole
        /// game has been read back. The nemesis goes first because it registers the nemesis card
        /// definitions the cards look up, and the cards go after every location they can be in.
        /// </summary>
        public void OnDeserialization(object sender)
        {
            this.Nemesis.DeserializeModel();
            foreach (Mage mage in this.Mages)
            {
                mage.DeserializeModel();
            }

            List<Location> locations = new List<Location> { SupplyArea, TurnOrderDeck, TurnOrderDiscard, OutOfGame, RevealArea,
                this.Nemesis.NemesisSpecificDeck, this.Nemesis.NemesisSpecificDiscard };
            locations.AddRange(this.TurnTakers.SelectMany(tt => new Location[] { tt.Deck, tt.Discard, tt.PlayArea }));
            locations.AddRange(this.Mages.SelectMany(m => new Location[] { m.Hand, m.BreachArea, m.MageSpecificLocation }));
            // Supply piles and breaches are sub-locations; NullifySubLocation can leave null slots.
            locations = locations.Where(l => l != null).SelectMany(l => l.SubLocations.Where(s => s != null).Prepend(l)).ToList();
            foreach (Location location in locations)
            {
                location.DeserializeModel();
            }

            foreach (Card card in this.Cards.Union(locations.SelectMany(l => l.Cards)))
            {
                card.DeserializeModel();
            }
        }

        public T FindDefinitionByIdentifier<T>(string identifier) where T : BaseDefinition, new()
        {
            return DefinitionCache.FindDefinitionByIdentifier<T>(identifier);
        }

        public static String GetStackTrace()
        {
            StackTrace trace = new StackTrace();
            return trace.ToString();
        }

        public void IncreaseTurnIndex()
        {
            this.TurnIndex++;
        }

        public void SetOverrideNextState(State state)
        {
            this.OverrideNextState = state;
        }

        public void SetState(State state)
        {
            this.State = state;
        }

        public void SetGameOverEndingResult(EndingResult endingResult)
        {
            this.GameOverEndingResult = endingResult;
        }

        public void SetTurnTaker(TurnTaker turnTaker)
        {
            this.TurnTaker = turnTaker;
        }

        public override String ToString()
        {
            // This walks every card collection and throws if there is no nemesis, which makes it
            // costly on large states.
            return String.Format("[{0}: {1}={2},\n{3}={4},\n", GetType().Name, "TurnTakers", TurnTakers.ToCommaList(),
                "TurnTaker", TurnTaker) +
                   String.Format("{0}={1},\n{2}={3},\n", "State", State, "SupplyArea", SupplyArea) +
                   String.Format("{0}={1},\n{2}={3},\n{4}={5},\n", "Gravehold", Gravehold, "RNG", RNG,
                       "GameOverEndingResult", GameOverEndingResult) +
                   String.Format("{0}={1},\n{2}={3},\n", "GameSetupState", GameSetupState, "DetermineNextTurnState",
                       DetermineNextTurnState) +
                   String.Format("{0}={1},\n{2}={3},\n", "TurnIndex", TurnIndex, "OverrideNextState",
                       OverrideNextState) +
                   String.Format("{0}={1},\n{2}={3},\n", "TurnOrderDeck", TurnOrderDeck, "TurnOrderDiscard",
                       TurnOrderDiscard) +
                   String.Format("{0}={1},\n{2}={3},\n{4}={5},\n", "OutOfGame", OutOfGame, "ViewData", ViewData,
                       "IsGameOver", IsGameOver) +
                   String.Format("{0}={1},\n{2}={3},\n{4}={5},\n", "Mages", Mages.ToCommaList(), "NumberOfMages",
                       NumberOfMages, "Nemesis", Nemesis) +
                   "SupplyCards=" + SupplyCards.ToCommaList() + ",\n" + "GameLocations=" + GameLocations.ToCommaList() +
                   ",\n" + "Cards=" + Cards.ToCommaList() + ",\n" + "NemesisCards=" + NemesisCards.ToCommaList() +
                   ",\n" + "MageCards=" + MageCards.ToCommaList() + ",\n" + "PlayerCards=" + PlayerCards.ToCommaList() +
                   ",\n" + String.Format("{0}={1},\n{2}={3},\n{4}={5}\n]", "TurnOrderCards", TurnOrderCards.ToCommaList(),
                       "Title", Title, "Journal", Journal);
        }

        public IEnumerable<Location> GetSupplyPileLocations()
        {
            // The query is lazy, so callers see the supply as it stands at enumeration time.
            return SupplyArea.SubLocations.Where(l => l.IsSupplyPile);
        }

    }
}
