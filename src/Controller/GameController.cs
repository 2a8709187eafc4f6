/*
 * Coordinates a card game engine by holding lookup tables from game models (cards, locations,
 * states, turn takers) to their controllers, the list of live activations, the registered
 * triggers, and one list per AskType of controllers that are polled for rule changes. Small
 * factory methods build game actions, and DoAction runs each one through its pipeline: view
 * notice, Before triggers by priority, the action itself, view notice, After triggers, save
 * suggestion, AfterAction, game-over check and activation re-check. Coroutine helpers chain
 * selections and actions by passing each nested IEnumerator to the host-supplied ExhaustCoroutine
 * and StartCoroutine delegates. State flow runs through StartGame, EnterNextState and
 * RunCurrentState, and IsReadyToEnterNextState gates each move. The constructor must create the
 * ask lists before CreateControllers runs, and StartGame must set HasGameStarted before
 * EnterNextState will do anything.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    /// <summary>
    /// One instance wraps one Game model. Every controller, action and activation created here is
    /// handed this instance, so they all read the same tables and lists.
    /// </summary>
    public class GameController
    {
        #region Player-Related Methods
        /// <summary>
        /// Returns the first match in MageControllers order, or null when no mage matches.
        /// </summary>
        public MageController FindMageController(Func<MageController, bool> mageCriteria)
        {
            return FindMageControllers(mageCriteria).FirstOrDefault();
        }

        /// <summary>
        /// Matches on Identifier with ordinary string equality and returns null when no mage has
        /// that identifier.
        /// </summary>
        public MageController FindMageController(string mageIdentifier)
        {
            return FindMageController(m => m.Identifier == mageIdentifier);
        }
        /// <summary>
        /// Uses IsModel, so the match is on the controller that wraps this Mage model, not on an
        /// identifier.
        /// </summary>
        public MageController FindMageController(Mage mage)
        {
            return FindMageController(m => m.IsModel(mage));
        }
        
        /// <summary>
        /// Deferred query: the criteria run again on each enumeration, so a caller that changes
        /// game state between two enumerations can get different mages.
        /// </summary>
        public IEnumerable<MageController> FindMageControllers(Func<MageController, bool> mageCriteria)
        {
            return MageControllers.Where(mageCriteria);
        }

        /// <summary>
        /// Trims a copy of MageControllers down to the mages tied for the best value of the chosen
        /// measure. Every tied mage stays. A reason the switch does not handle logs a warning and
        /// returns every mage unfiltered. With most false, the lowest value wins instead of the
        /// highest.
        /// </summary>
        public IEnumerable<MageController> GetMageWithMostOrLeast(TurnTakerWithMostReason reason, bool most = true, Func<CardController, bool> cardCriteria = null)
        {
            // Works on a list copy so that RemoveAll and the reassignment in the Cards case never
            // touch the MageControllers sequence itself.
            List<MageController> mageList = MageControllers.ToList();
            switch (reason)
            {
                case TurnTakerWithMostReason.PreppedSpells:
                    int bestNumberOfSpells;
                    if (most)
                    {
                        // Max and Min on an empty int sequence throw InvalidOperationException, so
                        // this branch needs at least one mage. Distinct does not change the
                        // extreme value; it only shortens the scan. Example: prepped counts 2, 0,
                        // 2 with most true give 2, and the first and third mages are kept.
                        bestNumberOfSpells = mageList.Select(m => m.NumberOfPreppedSpells).Distinct().Max();
                    }
                    else
                    {
                        bestNumberOfSpells = mageList.Select(m => m.NumberOfPreppedSpells).Distinct().Min();
                    }
                    mageList.RemoveAll(m => m.NumberOfPreppedSpells != bestNumberOfSpells);
                    break;
                case TurnTakerWithMostReason.CurrentLife:
                    // In solo mode nothing is filtered, so the single mage comes back whatever its
                    // life.
                    if (!IsSoloMode)
                    {
                        // Mages without a life value and exhausted mages are removed before
                        // comparing, so this reason can never choose them.
                        mageList.RemoveAll(mc => !mc.Life.HasValue || mc.IsExhausted);
                        // If every mage was removed, the empty list is returned as it is, without
                        // calling Max or Min on nothing.
                        if (mageList.Any())
                        {
                            IEnumerable<int?> lives = mageList.Select(m => m.Life).Distinct();
                            int? bestLifeValue = null;
                            if (most)
                            {
                                bestLifeValue = lives.Where(life => life.HasValue).Select(life => life.Value).Max();
                            }
                            else if (lives.All(life => life.HasValue))
                            {
                                // Example: lives 4, 7, 4 with most false give 4, and both mages
                                // with 4 life are kept.
                                bestLifeValue = lives.Where(life => life.HasValue).Select(life => life.Value).Min();
                            }
                            
                            // The comparison is between int? values, so a mage whose life differs
                            // from the chosen value is removed.
                            mageList.RemoveAll(m => m.Life != bestLifeValue);
                        }
                    }
                    break;
                case TurnTakerWithMostReason.OpenedBreaches:
                    int bestNumberOfBreaches;
                    if (most)
                    {
                        bestNumberOfBreaches = mageList.Select(m => m.NumberOfOpenedBreaches).Distinct().Max();
                    }
                    else
                    {
                        bestNumberOfBreaches = mageList.Select(m => m.NumberOfOpenedBreaches).Distinct().Min();
                    }
                    mageList.RemoveAll(m => m.NumberOfOpenedBreaches != bestNumberOfBreaches);
                    break;
                case TurnTakerWithMostReason.Charges:
                    // Charges are plain ints, so unlike life no mage is filtered out first. Max
                    // and Min still need at least one mage here.
                    IEnumerable<int> charges = mageList.Select(m => m.Charges).Distinct();
                    int? bestChargeValue = null;
                    if (most)
                    {
                        bestChargeValue = charges.Max();
                    }
                    else
                    {
                        bestChargeValue = charges.Min();
                    }
                    mageList.RemoveAll(m => m.Charges != bestChargeValue);
                    break;
                case TurnTakerWithMostReason.Cards:
                    // A missing criteria counts every card controller the mage owns.
                    if (cardCriteria == null)
                    {
                        cardCriteria = c => true;
                    }
                    // Groups mages by how many of their cards match, so the best key selects the
                    // whole tied group at once. Example: counts 3, 5, 5 with most true pick key 5
                    // and return the two mages with 5 matching cards.
                    Dictionary<int, List<MageController>> cardValues = new Dictionary<int, List<MageController>>();
                    foreach (var mage in mageList)
                    {
                        int numberOfCards = mage.CardControllers.Where(cc => cardCriteria(cc)).Count();
                        if (!cardValues.ContainsKey(numberOfCards))
                        {
                            cardValues.Add(numberOfCards, new List<MageController>());
                        }
                        cardValues[numberOfCards].Add(mage);
                    }
                    int bestCardCount;
                    if (most)
                    {
                        // With no mages the dictionary has no keys and Max throws, so this branch
                        // also expects at least one mage.
                        bestCardCount = cardValues.Keys.Max();
                    }
                    else
                    {
                        bestCardCount = cardValues.Keys.Min();
                    }
                    // Replaces the working list with the dictionary's own list for the winning
                    // key.
                    mageList = cardValues[bestCardCount];
                    break;
                default:
                    Log.Warning("Attempted to find mage with the most using unimplemented TurnTakerWithMostReason type.");
                    break;
            }
            return mageList;
        }
        #endregion Player-Related Methods
        
        #region ControllerLocator Methods
        
        private Dictionary<BaseModel, BaseController> _baseControllers;
        /// <summary>
        /// Index from any model to its controller, combining state, location and card controllers.
        /// It is filled on first access and the same dictionary is reused after that.
        /// </summary>
        private Dictionary<BaseModel, BaseController> BaseControllers
        {
            get
            {
                if (_baseControllers == null)
                {
                    _baseControllers = new Dictionary<BaseModel, BaseController>();

                    IEnumerable<BaseController> allBaseControllers = StateControllers.Values.Cast<BaseController>()
                        .Concat(LocationControllers.Values.Cast<BaseController>())
                        .Concat(CardControllers.Values.Cast<BaseController>());
                    
                    // When two controllers share a model, the indexer lets the later one replace
                    // the earlier instead of throwing. Cards come after locations, and locations
                    // after states.
                    foreach (BaseController c in allBaseControllers)
                    {
                        // A controller without a model cannot be a key, so it is skipped.
                        if (c != null && c.BaseModel != null)
                        {
                            _baseControllers[c.BaseModel] = c;
                        }
                    }
                }
                return _baseControllers;
            }
        }
        
        public BaseController FindBaseController(BaseModel model)
        {
            // Uses the dictionary indexer, so a model with no registered controller raises
            // KeyNotFoundException rather than returning null.
            return BaseControllers[model];
        }
        
        public IEnumerable<CardController> FindCardControllers(Func<CardController, bool> cardCriteria)
        {
            // ToList makes the result a snapshot of the matching cards at call time.
            return CardControllers.Values.Where(cardCriteria).ToList();
        }
        public IEnumerable<PlayerCardController> FindPlayerCardControllers(Func<PlayerCardController, bool> cardCriteria)
        {
            return PlayerCardControllers.Where(cardCriteria).ToList();
        }
        public IEnumerable<DamageTargetController> FindDamageTargetControllers(IEnumerable<DamageTarget> damageTargets)
        {
            // Deferred: each enumeration repeats the lookup for every target. A target with no
            // controller gives a null element and logs a warning.
            return damageTargets.Select(dt => FindDamageTargetController(dt));
        }
        public IEnumerable<DamageTargetController> FindDamageTargetControllers(Func<DamageTargetController, bool> targetCriteria)
        {
            return DamageTargetControllers.Where(targetCriteria).ToList();
        }
        public DamageTargetController FindDamageTargetController(DamageTarget damageTarget)
        {
            if (damageTarget != null)
            {
                // Linear scan over every damage target using IsModel, because damage targets come
                // from cards, turn takers and nemesis-specific targets and are not keyed in one
                // dictionary.
                DamageTargetController target = DamageTargetControllers.Where(dtc => dtc.IsModel(damageTarget)).FirstOrDefault();
                if (target == null)
                {
                    // The warning is logged and null is still returned, so callers must handle a
                    // null controller.
                    Log.Warning("GameController.FindDamageTargetController() could not find DamageTargetController for target " + damageTarget.Identifier + ".");
                }
                return target;
            }
            return null;
        }
        public IEnumerable<CardController> FindCardControllers(IEnumerable<Card> cards)
        {
            return cards.Select(c => FindCardController(c));
        }
        public CardController FindCardController(Card card)
        {
            if (card != null)
            {
                // Indexer lookup: a card that was never passed to CreateCardControllers raises
                // KeyNotFoundException. A null card returns null without any lookup.
                return CardControllers[card];
            }
            return null;
        }
        public CardController FindCardController(Func<CardController, bool> cardCriteria)
        {
            return CardControllers.Values.Where(cardCriteria).FirstOrDefault();
        }
        public PlayerCardController FindPlayerCardController(Func<PlayerCardController, bool> cardCriteria)
        {
            return PlayerCardControllers.Where(cardCriteria).FirstOrDefault();
        }
        public PlayerCardController FindPlayerCardController(string identifier)
        {
            return FindPlayerCardController(p => p.Identifier == identifier);
        }
        public CardController FindCardController(string identifier)
        {
            // Linear search by identifier. If several copies of a card share one identifier, the
            // first in dictionary enumeration order is returned.
            return CardControllers.Values.Where(cc => cc.Identifier == identifier).FirstOrDefault();
        }

        public TurnTakerController FindTurnTakerController(Func<TurnTakerController, bool> criteria)
        {
            return TurnTakerControllers.Where(criteria).FirstOrDefault();
        }

        public TurnTakerController FindTurnTakerController(TurnTaker turnTaker)
        {
            // Matches through IsModel, the same way as the mage lookup by model.
            return FindTurnTakerController(ttc => ttc.IsModel(turnTaker));
        }
        public StateController FindStateController(State state)
        {
            if (state != null)
            {
                // Same indexer rule as for cards: the state must already be a key in
                // StateControllers.
                return StateControllers[state];
            }
            return null;
        }
        public StateController FindStateController(StateType stateType)
        {
            // Returns the first state controller in dictionary order whose StateType matches.
            return FindStateController(s => s.StateType == stateType);
        }
        public StateController FindStateController(Func<StateController, bool> stateCriteria)
        {
            return FindStateControllers(stateCriteria).FirstOrDefault();
        }
        public IEnumerable<StateController> FindStateControllers(Func<StateController, bool> stateCriteria)
        {
            return StateControllers.Values.Where(stateCriteria);
        }
        public LocationController FindLocationController(Location location)
        {
            if (location != null)
            {
                // Indexer rule again: an unregistered location raises KeyNotFoundException, and a
                // null location returns null.
                return LocationControllers[location];
            }
            return null;
        }
        public IEnumerable<LocationController> FindLocationControllers(Func<LocationController, bool> locationCriteria)
        {
            return LocationControllers.Values.Where(locationCriteria);
        }
        public BreachController FindBreachController(Func<BreachController, bool> criteria)
        {
            // Searches the breaches of every mage through BreachControllers.
            return BreachControllers.Where(criteria).FirstOrDefault();
        }
        #endregion

        #region Journal-Related Methods
        /// <summary>
        /// Combines the two helpers below: the Journal query by criteria, then the current-turn
        /// filter.
        /// </summary>
        public IEnumerable<T> FindJournalEntriesThisTurn<T>(Func<T, bool> criteria) where T : JournalEntry
        {
            IEnumerable<T> entries = FindJournalEntries(criteria);
            return FindJournalEntriesThisTurn(entries);
        }
        public IEnumerable<T> FindJournalEntries<T>(Func<T, bool> criteria) where T : JournalEntry
        {
            return Journal.FindJournalEntries(criteria);
        }
        public IEnumerable<T> FindJournalEntriesThisTurn<T>(IEnumerable<T> entries) where T : JournalEntry
        {
            // Keeps entries whose TurnIndex equals the game's current TurnIndex. The query is
            // deferred, so it uses the turn that is current when it is enumerated.
            return entries.Where(e => e.TurnIndex == TurnIndex);
        }
        #endregion Journal-Related Methods

        #region Game-phase Methods
        /// <summary>
        /// Static timing helper: it returns a running Stopwatch that is meant to be passed to
        /// StopTimer.
        /// </summary>
        public static Stopwatch StartTimer()
        {
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();
            return stopwatch;
        }
        public static TimeSpan StopTimer(Stopwatch stopwatch, string title = null)
        {
            stopwatch.Stop();
            TimeSpan timeElapsed = stopwatch.Elapsed;
            // Without a title the elapsed time is only returned, not logged.
            if (title != null)
            {
                Log.Debug($"{timeElapsed.TotalMilliseconds} ms elapsed for {title}.");
            }
            return timeElapsed;
        }
        #endregion Game-phase Methods

        /// <summary>
        /// Polls every controller registered for AskType.CanDealDamage, and one false answer vetoes
        /// the damage. Controllers that answer null are left out of the answers, so with no
        /// registered controllers or no non-null answers the damage is allowed.
        /// </summary>
        public bool CanDealDamage(IDamageSource source, int amount, DamageTargetController target)
        {
            var answers = AskControllersForAllAnswers<bool>(AskType.CanDealDamage, delegate (BaseController bc)
                {
                    return bc.AskIfCanDealDamage(source, amount, target);
                });
            bool canDamage = true;
            if (answers.Any(a => !a.Value))
            {
                canDamage = false;
            }
            return canDamage;
        }

        public IEnumerable<LocationController> GetAdditionalSupplyPiles()
        {
            List<LocationController> additionalPiles = new List<LocationController>();
            // Each controller that answers true supplies its own piles through
            // GetAdditionalSupplyPiles. False and null answers add nothing.
            var answers = AskControllersForAllAnswers<bool>(AskType.AddSupplyPile, delegate (BaseController bc)
                {
                    return bc.AskIfAddsSupplyPile();
                });
            foreach (var answer in answers)
            {
                if (answer.Value)
                {
                    additionalPiles.AddRange(answer.Key.GetAdditionalSupplyPiles());
                }
            }
            return additionalPiles;
        }

        /// <summary>
        /// Runs its checks in order, each only while canPrep is still true: ownership, breach
        /// capacity, permission for a closed breach, then adjacency for spells that need more than
        /// one breach. The ignore flags skip the first and last checks.
        /// </summary>
        public bool CanSpellBePreppedToBreach(SpellPlayerCardController spell, BreachController breach, bool ignoreOwnership = false, bool ignoreAdjacentBreaches = false)
        {
            bool canPrep = true;
            if (!ignoreOwnership)
            {
                // With a null spell the owner compares as null, so the ownership check passes only
                // when the breach has no owner either.
                if (spell?.OwnerMageController != breach.OwnerMageController)
                {
                    canPrep = false;
                }
            }
            if (canPrep)
            {
                // Capacity is 1 unless a controller overrides it. Example: a breach that already
                // holds 1 card fails at capacity 1, but passes if a controller answers 2.
                int maxCapacity = AskForMaxNumberOfSpells(breach).GetValueOrDefault();
                if(breach.NumberOfCards >= maxCapacity)
                {
                    canPrep = false;
                }
            }
            // A closed breach that was focused this turn is treated like an open one. Any other
            // closed breach needs a controller to allow the prep explicitly.
            if(canPrep && !breach.IsOpen && !breach.HasBeenFocusedThisTurn)
            {
                if (!CanSpellBePreppedToClosedBreach(spell, breach))
                {
                    canPrep = false;
                }
            }
            if(canPrep)
            {
                if(spell?.NumberOfBreachesRequired > 1 && !ignoreAdjacentBreaches)
                {
                    // Recurses into each adjacent breach with ignoreAdjacentBreaches set to true,
                    // so the check goes only one breach deep and cannot bounce between neighbours.
                    // Example: a two-breach spell on breach B passes if either neighbour of B also
                    // passes the ownership, capacity and closed-breach checks.
                    canPrep = breach.AdjacentBreaches.Any(b => CanSpellBePreppedToBreach(spell, b, ignoreOwnership, true));
                }
            }
            return canPrep;
        }
        public bool CanSpellBePreppedToClosedBreach(SpellPlayerCardController spell, BreachController breach)
        {
            bool answer = false;
            // Only the first controller with a non-null answer is used, in registration order. A
            // false answer and no answer at all both mean the prep is not allowed.
            KeyValuePair<BaseController, bool?> firstController = AskControllersForFirstAnswer<bool?>(AskType.CanSpellBePreppedToClosedBreach, delegate (BaseController bc)
            {
                return bc.AskIfSpellCanBePreppedToClosedBreach(spell, breach);
            });
            if (firstController.Value.HasValue)
            {
                if (firstController.Value.Value)
                {
                    answer = true;
                }
            }
            return answer;
        }
        /// <summary>
        /// Decides whether card choices can be resolved without asking the player. The result
        /// starts true only when no amount is known. It becomes true for a mandatory choice that
        /// has one card or meets one of the fewer/more flags. It becomes false for a mandatory
        /// choice among cards that are not all copies of the first card.
        /// </summary>
        public bool ShouldAutoHandleCards(IEnumerable<CardController> cardControllers, ActivationGroup group = null, bool isOptional = false, int? numberOfCards = null, bool handleAllCardsIfSimilar = true, bool handleIfFewerThanNeeded = false, bool handleIfMoreThanNeeded = false)
        {
            // A group that has already used all the activations it is allowed never auto-handles.
            if (group != null && group.NumberOfActivationsToUse.HasValueLessThanOrEqualTo(group.NumberOfActivationsUsed))
            {
                return false;
            }
            int? amount = numberOfCards;
            if (group != null)
            {
                if(group.NumberOfActivationsToUseRemaining.HasValue)
                {
                    // A group's remaining count overrides numberOfCards, because only that many
                    // choices are still owed.
                    amount = group.NumberOfActivationsToUseRemaining;
                }
            }
            bool handleAll = !amount.HasValue;
            if (!isOptional)
            {
                // && binds tighter than ||, so this reads: exactly one card, or an amount is known
                // and one flag's comparison holds. Example: 2 cards with amount 3 and
                // handleIfFewerThanNeeded set give true. With isOptional set this whole step is
                // skipped.
                if (cardControllers.Count() == 1 || amount != null && (handleIfFewerThanNeeded && cardControllers.Count() <= amount || handleIfMoreThanNeeded && cardControllers.Count() >= amount))
                {
                    handleAll = true;
                }
            }
            // Runs after the step above and can override it. Example: 3 cards with amount 2 and
            // handleIfMoreThanNeeded set pass the count test, but stay auto-handled only if all 3
            // are copies of the first card. Any different card makes the player choose.
            if(!isOptional && handleAllCardsIfSimilar && cardControllers.Count() > 1)
            {
                // Cards are compared only with the first one, through IsCopyOfCard, and the first
                // one is left out of the loop.
                var first = cardControllers.First();
                foreach(var card in cardControllers.Where(cc => cc != first))
                {
                    if (!first.IsCopyOfCard(card))
                    {
                        handleAll = false;
                        break;
                    }
                }
            }
            return handleAll;
        }
        public bool HasBreachBeenFocusedThisTurn(BreachController breach)
        {
            // True when any focus-breach journal entry for this breach's model exists on the
            // current turn.
            return Journal.FindFocusBreachJournalEntries(e => e.TurnIndex == TurnIndex && e.FocusedBreach == breach.Breach).Any();
        }
        public int NumberOfTimesCardHasBeenPlayedThisTurn(string identifier)
        {
            // Counts by identifier, so playing two copies of the same card counts as two plays.
            return Journal.FindPlayCardJournalEntries(e => e.TurnIndex == TurnIndex && e.CardPlayed.Identifier == identifier).Count();
        }
        public IEnumerable<SpellPlayerCardController> GetSpellsPreppedThisTurn(Func<SpellPlayerCardController, bool> criteria = null)
        {
            if (criteria == null)
            {
                criteria = s => true;
            }
            // Only spells that are still prepped are considered, so a spell prepped this turn and
            // then cast or moved is not returned.
            return MageControllers.SelectMany(m => m.PreppedSpellPlayerCardControllers).Where(p => HasSpellBeenPreppedThisTurn(p) && criteria(p));
        }
        public bool HasSpellBeenPreppedThisTurn(SpellPlayerCardController spell)
        {
            return Journal.FindPrepSpellJournalEntries(e => e.TurnIndex == TurnIndex && e.PreppedSpell == spell.Card).Any();
        }
        /// <summary>
        /// Adds unrestricted aether to the aether restricted to each of the card's aether types.
        /// Example: cost 5 with 3 unrestricted and 2 restricted to one of the card's types gives 5,
        /// which is enough. Restricted aether of other types is not counted.
        /// </summary>
        public bool CanMageAffordPlayerCard(MageController mage, PlayerCardController playerCard)
        {
            int cost = playerCard.Cost;
            int aether = mage.AetherUnrestricted;
            foreach(var aetherType in playerCard.AetherTypes)
            {
                aether += mage.GetAetherTotalOfType(aetherType);
            }
            return aether >= cost;
        }
        public int GetNumberOfJournalEntriesThisTurn<T>(IEnumerable<T> entries) where T  : JournalEntry
        {
            return FindJournalEntriesThisTurn(entries).Count();
        }
        public int GetNumberOfJournalEntriesThisTurn<T>(Func<T, bool> criteria) where T : JournalEntry
        {
            return FindJournalEntriesThisTurn(criteria).Count();
        }
        public int GetNumberOfJournalEntriesThisState<T>(IEnumerable<T> entries) where T  : JournalEntry
        {
            // Matches both the current state model and the current turn, so entries from this
            // state on an earlier turn do not count.
            return entries.Where(e => e.State == StateController.BaseModel as State && e.TurnIndex == Game.TurnIndex).Count();
        }
        public bool HasJournalEntriesThisTurn<T>(IEnumerable<T> entries) where T  : JournalEntry
        {
            return GetNumberOfJournalEntriesThisTurn(entries) > 0;
        }
        public bool HasJournalEntriesThisState<T>(IEnumerable<T> entries) where T  : JournalEntry
        {
            return GetNumberOfJournalEntriesThisState(entries) > 0;
        }
        /// <summary>
        /// False while the game has no current state yet.
        /// </summary>
        public bool IsCurrentState(StateType stateType)
        {
            return StateController != null && StateController.StateType == stateType;
        }
        public bool IsActivated<T>(Func<T, bool> criteria = null) where T : Activation
        {
            if (criteria == null)
            {
                criteria = a => true;
            }
            // Goes through FindActivation<T>, which matches the exact runtime type T, so
            // subclasses of T do not count.
            return FindActivation(criteria) != null;
        }
        /// <summary>
        /// Returns every supply pile that has the cost found at the given rank, counted from the
        /// most or the least expensive. Example: costs 2, 4, 4, 7 with most true and ranking 2 are
        /// reversed to 7, 4, 4, 2. Rank 2 has cost 4, so both 4-cost piles are returned.
        /// </summary>
        public IEnumerable<LocationController> GetMostOrLeastExpensiveSupplyPiles(Func<LocationController, bool> supplyCriteria, bool most = true, int ranking = 1)
        {
            // Only piles whose top card is a player card take part, because the cost is read from
            // that card.
            List<LocationController> piles = GetSupplyPiles(l => l.TopCard != null && l.TopCard.IsPlayerCard && supplyCriteria(l)).ToList();
            // OrderBy is stable, so piles with equal cost keep their supply order before any
            // reversal.
            piles = piles.OrderBy(l => l.TopCard.ToPlayerCard().Cost).ToList();
            if(piles.Any())
            {
                if (most)
                {
                    piles.Reverse();
                }
                // A ranking past the end falls back to the last pile. The ranking must be at least
                // 1, because ElementAt with a negative index throws.
                ranking = Math.Min(piles.Count(), ranking);
                var bestMatch = piles.ElementAt(ranking - 1);
                // Keeps every pile tied on cost, not just the ranked pile.
                piles.RemoveAll(l => l.TopCard.ToPlayerCard().Cost != bestMatch.TopCard.ToPlayerCard().Cost);
            }
            return piles;
        }
        /// <summary>
        /// Adds every controller's adjustment to the breach's base focus cost and clamps the total
        /// at zero. Example: base 3 with adjustments -2 and -3 gives -2, which is returned as 0. A
        /// null base means no cost applies, and null is returned without asking anyone.
        /// </summary>
        public int? GetBreachFocusCost(BreachController breach)
        {
            int? cost = breach.Breach.FocusCost;
            if (cost != null)
            {
                cost += AskForSum(AskType.FocusBreachCostAdjustment, delegate (BaseController bc)
                {
                    return bc.AskForFocusBreachCostAdjustment(breach);
                });
                return Math.Max(0, cost.Value);
            }
            return null;
        }
        /// <summary>
        /// Sums and clamps the same way as GetBreachFocusCost, starting from OpenCost instead.
        /// </summary>
        public int? GetBreachOpenCost(BreachController breach)
        {
            int? cost = breach.Breach.OpenCost;
            if (cost != null)
            {
                cost += AskForSum(AskType.FocusBreachCostAdjustment, delegate (BaseController bc)
                {
                    return bc.AskForFocusBreachCostAdjustment(breach);
                });
                return Math.Max(0, cost.Value);
            }
            return null;
        }
        /// <summary>
        /// Combines the supply area's sub-locations with piles that other controllers add.
        /// realSupplyPilesOnly keeps only locations flagged IsSupplyPile, and a null criteria
        /// accepts every pile. The result is a list snapshot.
        /// </summary>
        public IEnumerable<LocationController> GetSupplyPiles(Func<LocationController, bool> supplyCriteria = null, bool realSupplyPilesOnly = true)
        {
            List<LocationController> allSupplyPiles = SupplyArea.SubLocationControllers.ToList();
            allSupplyPiles.AddRange(GetAdditionalSupplyPiles());
            return allSupplyPiles.Where(l => (!realSupplyPilesOnly || l.IsSupplyPile) && (supplyCriteria == null || supplyCriteria(l))).ToList();
        }
        /// <summary>
        /// Sums what each answering controller returns from GetDamagePreventedThisTurn. Null
        /// answers add nothing, so with no answers the result is 0.
        /// </summary>
        public int GetAmountOfDamagePreventedThisTurn()
        {
            return AskForSum(AskType.CanDealDamage, delegate (BaseController c)
            {
                return c.GetDamagePreventedThisTurn();
            });
        }
        /// <summary>
        /// True only if the mage's first charge adjustment this turn started from 0 and some
        /// adjustment this turn reached exactly the ability's required charges. Example: 0 to 2,
        /// then 2 to 4, with 4 required, gives true. A mage that started the turn on 1 charge gives
        /// false.
        /// </summary>
        public bool DidMageFullyChargeAbilityThisTurn(MageController mageWithAbility)
        {
            IEnumerable<AdjustChargesJournalEntry> adjustments = Journal.FindAdjustChargesJournalEntries(acje => acje.MageToAdjust == mageWithAbility.Mage && acje.TurnIndex == TurnIndex);
            bool chargesStartedAsZero = false;
            AdjustChargesJournalEntry firstAdjustment = adjustments.FirstOrDefault();
            if (firstAdjustment != null)
            {
                chargesStartedAsZero = firstAdjustment.OldChargeValue == 0;
            }
            bool chargesEndedAsMax = adjustments.Any(acje => acje.NewChargeValue == mageWithAbility.AbilityRequiredCharges);
            return chargesStartedAsZero && chargesEndedAsMax;
        }

        public List<Card> GetCardsDrawnOnTurn(int turnIndex)
        {
            // Flattens every draw on that turn into one list, in the order the journal returns the
            // entries.
            return Journal.FindDrawCardsJournalEntries(dcje => dcje.TurnIndex == turnIndex).SelectMany(dcje => dcje.CardsDrawn).ToList();
        }
        public int? GetLastTurnForTurnTaker(TurnTakerController turnTakerController, bool includeCurrentTurn = false)
        {
            // Gathers the turns on which the game entered a state owned by this turn taker.
            // Distinct keeps one index per turn, the current turn is dropped unless
            // includeCurrentTurn is set, and the last remaining index is returned.
            var changeStates = Journal.FindChangeStateJournalEntries(csje => csje.ToState.OwnerTurnTaker == turnTakerController.TurnTaker);
            List<int> turnIndices = changeStates.Select(csje => csje.TurnIndex).Distinct().ToList();
            if(turnIndices.Any() && !includeCurrentTurn)
            {
                turnIndices.Remove(TurnIndex);
            }
            return turnIndices.LastOrDefault();
        }

        public TurnTakerController GetTurnTakerForTurnIndex(int turnIndex)
        {
            // Entries without a target state or owner are excluded, so the first remaining entry
            // for that turn names the turn taker whose state was entered.
            var changeStates = Journal.FindChangeStateJournalEntries(csje => csje.TurnIndex == turnIndex && csje.ToState != null && csje.ToState.OwnerTurnTaker != null);
            ChangeStateJournalEntry firstEntry = changeStates.FirstOrDefault();
            TurnTakerController turnTakerController = null;
            if (firstEntry != null && firstEntry.ToState != null)
            {
                turnTakerController = FindTurnTakerController(firstEntry.ToState.OwnerTurnTaker);
            }
            return turnTakerController;
        }

        public int GetNumberOfSpellsCastOnTurn(int turnIndex)
        {
            return Journal.FindCastSpellJournalEntries(csje => csje.TurnIndex == turnIndex).Count();
        }

        public int GetMageDrawHandSize(MageController mage)
        {
            // A base of 5 plus every controller's adjustment; see AskForMageDrawHandSize.
            return AskForMageDrawHandSize(mage);
        }

        public DamageTargetController GetOverrideTarget(IDamageSource damageSource, SelectTargetReason reason)
        {
            // The first registered controller that names a target decides. The result is null when
            // none does.
            return AskControllersForFirstAnswer<DamageTargetController>(AskType.MustDealDamageToTarget, delegate (BaseController bc)
                {
                    return bc.AskIfMustDealDamageToTarget(damageSource, reason);
                }).Value;
        }

        /// <summary>
        /// Runs after each finished action in DoAction. Losses are checked before wins, so if
        /// Gravehold and the nemesis both reach 0 life on the same action the result is a loss.
        /// </summary>
        public EndingResult? CheckForGameOver(GameAction action)
        {
            if (GraveholdController.Life <= 0)
            {
                return EndingResult.LoseGraveholdDestroyed;
            }
            // This check is skipped in solo mode, so a lone exhausted mage does not end the game
            // here.
            if (!IsSoloMode)
            {
                if (MageControllers.All(m => m.IsExhausted))
                {
                    return EndingResult.LoseMagesExhausted;
                }
            }
            if(NemesisController.Life.HasValueLessThanOrEqualTo(0))
            {
                return EndingResult.WinNemesisDestroyed;
            }
            // The empty-deck win is checked only on a move into an end-of-turn state, and only
            // when no nemesis minion or power card is still in play.
            if(action is ChangeStateAction && (action as ChangeStateAction).ToStateController.IsEndOfTurn && NemesisController.Deck.NumberOfCards <= 0)
            {
                if(!NemesisCardControllers.Any(n => (n.IsMinion || n.IsPower) && n.IsInPlay))
                {
                    return EndingResult.WinNemesisNoCards;
                }
            }
            return null;
        }

        /// <summary>
        /// Re-checks each activation against its own rule: disabled activations that now qualify
        /// are enabled, and enabled ones that no longer qualify are disabled. Disabling is skipped
        /// in ActivationUnsafeMode. Both calls pass a null source, so each activation becomes its
        /// own source.
        /// </summary>
        public void CheckForActivationEnabledChanges(GameAction action = null)
        {
            // Both lists are built before either change, so enabling the first batch cannot change
            // which activations end up in the second.
            var validActivationDisabled = Activations.Where(a => !a.IsEnabled && a.BaseShouldBeEnabledNow()).ToList();
            var validActivationEnabled = Activations.Where(a => a.IsEnabled && !a.BaseShouldBeEnabledNow()).ToList();
            if (validActivationDisabled.Any())
            {
                SetActivationsEnabled(null, validActivationDisabled, true, false);
            }
            if (validActivationEnabled.Any() && !ActivationUnsafeMode)
            {
                SetActivationsEnabled(null, validActivationEnabled, false, false);
            }
        }

        /// <summary>
        /// When discard prompts are pending for cards in this location and ShouldAutoHandleCards
        /// allows it with handleIfFewerThanNeeded set, the prompts are closed and those cards are
        /// discarded together. Only the first activation group is used for the count.
        /// </summary>
        public IEnumerator CheckForAutoDiscardPlayerCards(LocationController location, bool isOptional = false)
        {
            var discardCardActivations = Activations.OfType<DiscardPlayerCardActivation>().Where(dp => dp.PlayerCardToDiscard.OwnerLocationController == location).ToList();
            if (discardCardActivations.Any())
            {
                var cardControllers = discardCardActivations.Select(a => a.PlayerCardToDiscard);
                var groups = discardCardActivations.Select(a => a.ActivationGroup).Distinct();
                if (ShouldAutoHandleCards(cardControllers, groups.FirstOrDefault(), isOptional, null, true, true))
                {
                    // Deactivate removes these activations from the list, so the
                    // CheckForAutoDiscardPlayerCards that DiscardCards runs afterwards finds none
                    // for this location and goes no deeper.
                    Deactivate(null, a => discardCardActivations.Contains(a) && a.IsActivated);
                    // Deferred query, evaluated inside DiscardCards. Cards that have already left
                    // this location are skipped.
                    var viableCards = discardCardActivations.Where(a => a.PlayerCardToDiscard != null && a.PlayerCardToDiscard.OwnerLocationController == location).Select(a => a.PlayerCardToDiscard);

                    foreach (var activation in discardCardActivations)
                    {
                        activation.ShouldRecordUseActivationJournalEntryIfDeactivated = true;
                    }

                    // The first activation's source is used as the discard source for all of the
                    // cards.
                    IEnumerator coroutine = DiscardCards(discardCardActivations.FirstOrDefault()?.SourceController, viableCards, MoveCardReason.DiscardPlayerCard, isOptional: isOptional);
                    ExhaustCoroutine(coroutine);
                    yield return StartCoroutine(coroutine);
                }
            }
        }
        /// <summary>
        /// Decides whether this moment suits an undo save. It always returns false when intra-state
        /// saving is off. The conditions are tried in order, and the first one that applies decides
        /// the result.
        /// </summary>
        public bool CheckShouldSaveUndoFile(Activation sourceActivation = null, BaseController revealingSource = null)
        {
            if (AllowIntraStateSaving)
            {
                // A revealing source in the middle of a continuable coroutine qualifies when that
                // source allows saving. StartGame can resume such a coroutine when a game is
                // continued.
                if (revealingSource != null && revealingSource.HasContinuableCoroutineFinished().HasValue && !revealingSource.HasContinuableCoroutineFinished().Value && revealingSource.ShouldRevealSourceAllowSave())
                {
                    return true;
                }
                if (StateController.IsStartOfTurn || StateController.IsStartOfDraw)
                {
                    if(Activations.Any(a => a.IsEnabled))
                    {
                        // At the start of a turn or a draw, saving is allowed when every
                        // activation, enabled or not, is a card selection over corruption cards
                        // that are not yet resolved.
                        if(Activations.All(a => a is SelectCardActivation && (a as SelectCardActivation).CardChoices.All(c => c is CorruptionCardController && !(c as CorruptionCardController).ResolvedTurnIndex.HasValue)))
                        {
                            return true;
                        }     
                    }
                }
                if (StateController.IsCasting)
                {
                    // While casting, saving needs at least one enabled activation, and every
                    // activation must come from the current state.
                    return Activations.Any(a => a.IsEnabled) && Activations.All(a => a.SourceController == StateController);
                }
                if(StateController.IsStartOfDraw && StateController.OwnerMageController != null)
                {
                    // Reached at start of draw only when the block above did not return true.
                    return Activations.Any(a => a is DiscardPlayerCardActivation && a.IsEnabled);
                }
                if(StateController.IsMain && StateController.OwnerNemesisController != null)
                {
                    // On a nemesis main phase, a save is suggested only when nothing is pending,
                    // no action is still resolving and no activation triggered the check.
                    return !Activations.Any() && sourceActivation == null && !_unresolvedGameActions.Any();
                }
                // Fallback: a mage's state is showing its own enabled continue prompt, and the
                // check was triggered by a source activation that is not waiting.
                return Activations.Any(a => a is ContinueActivation && a.IsEnabled && a.SourceController == StateController && StateController.OwnerMageController != null && sourceActivation != null && !sourceActivation.IsWaiting);
            }
            return false;
        }
        #region Ask-Related-Methods
        public void AddToAskList(AskType askType, BaseController controller)
        {
            // Controllers are asked in the order they were added, which decides first-answer
            // queries. Adding one controller twice for the same type makes
            // AskControllersForAllAnswers fail on the duplicate dictionary key.
            if (_askList.ContainsKey(askType))
            {
                _askList[askType].Add(controller);
            }
            else
            {
                Log.Warning("Attempted to add a controller to a non-existant AskType list: " + askType.ToString());
            }
        }
        /// <summary>
        /// Null answers drop out before the sum, so with no answers the result is 0.
        /// </summary>
        private int AskForSum(AskType askType, Func<BaseController, int?> questionToAsk, Func<BaseController, bool> controllerCriteria = null)
        {
            return AskControllersForAllAnswers(askType, questionToAsk, controllerCriteria).Select(kvp => kvp.Value).Sum();
        }
        /// <summary>
        /// Walks the registered controllers in order and returns the first non-null answer paired
        /// with its controller, or (null, default) when none answers. For a non-nullable T every
        /// answer counts as non-null, so the first controller asked decides.
        /// </summary>
        private KeyValuePair<BaseController, T> AskControllersForFirstAnswer<T>(AskType askType, Func<BaseController, T> questionToAsk, Func<BaseController, bool> controllerCriteria = null)
        {
            if (_askList.ContainsKey(askType))
            {
                List<BaseController> controllersToAsk = _askList[askType];
                if (controllerCriteria == null)
                {
                    // The default criteria is only assigned, not applied. With no criteria the
                    // full registered list is walked directly.
                    controllerCriteria = e => true;
                }
                else
                {
                    controllersToAsk = controllersToAsk.Where(controllerCriteria).ToList();
                }

                foreach (BaseController bc in controllersToAsk)
                {
                    T answer = questionToAsk(bc);
                    if (answer != null)
                    {
                        return new KeyValuePair<BaseController, T>(bc, answer);
                    }
                }
            }
            return new KeyValuePair<BaseController, T>(null, default(T));
        }
        /// <summary>
        /// Collects every non-null answer, keyed by controller. T is a value type, so the questions
        /// return T? and null marks a controller with no opinion. Dictionary.Add throws if one
        /// controller was registered twice for this type.
        /// </summary>
        private Dictionary<BaseController, T> AskControllersForAllAnswers<T>(AskType askType, Func<BaseController, T?> questionToAsk, Func<BaseController, bool> controllerCriteria = null) where T : struct, IComparable
        {
            Dictionary<BaseController, T> answers = new Dictionary<BaseController, T>();
            if (_askList.ContainsKey(askType))
            {
                foreach (BaseController bc in FindControllersToAsk(askType, controllerCriteria))
                {
                    T? answer = questionToAsk(bc);
                    if (answer != null)
                    {
                        answers.Add(bc, answer.Value);
                    }
                }
            }
            return answers;
        }
        /// <summary>
        /// Unlike the Ask methods, this indexer has no ContainsKey guard, so the type must have a
        /// list. The constructor creates one for each AskType.
        /// </summary>
        public IEnumerable<BaseController> FindControllersToAsk(AskType askType, Func<BaseController, bool> controllerCriteria = null)
        {
            List<BaseController> controllersToAsk = _askList[askType];
            if (controllerCriteria == null)
            {
                controllerCriteria = e => true;
            }
            else
            {
                controllersToAsk = controllersToAsk.Where(controllerCriteria).ToList();
            }
            return controllersToAsk;
        }
        /// <summary>
        /// Adds every controller's adjustment to the base damage. A missing amount falls back to
        /// the spell's Damage. With neither, null is returned and nobody is asked.
        /// </summary>
        private int? AskForDamageAdjustmentAmount(int? damageAmount = null, SpellPlayerCardController spellToCast = null, DamageTargetController target = null, CastSpellActivation activation = null, bool duringCast = false, bool assumeMaximumPossible = true)
        {
            if (damageAmount == null && spellToCast != null)
            {
                damageAmount = spellToCast.Damage;
            }
            if (damageAmount != null)
            {
                int damageAdjustment = AskForSum(AskType.DamageAdjustmentAmount, delegate (BaseController c)
                {
                    return c.AskForDamageAdjustmentAmount(damageAmount, spellToCast, target, activation, duringCast, assumeMaximumPossible);
                });
                damageAmount += damageAdjustment;
            }
            return damageAmount;
        }
        /// <summary>
        /// When several controllers set the damage, the lowest value wins. Example: answers 4 and 2
        /// give 2. No answers give null, which means no override.
        /// </summary>
        private int? AskForSetDamageAmount(int? damageAmount = null, SpellPlayerCardController spellToCast = null, DamageTargetController target = null)
        {
            int? lowestDamageVal = null;
            foreach(var answer in AskControllersForAllAnswers<int>(AskType.SetDamageAmount, delegate (BaseController c)
                {
                    return c.AskForSetDamageAmount(damageAmount, spellToCast, target);
                }))
            {
                if(!lowestDamageVal.HasValue || lowestDamageVal.Value > answer.Value)
                {
                    lowestDamageVal = answer.Value;
                }
            }
            return lowestDamageVal;
        }
        /// <summary>
        /// Adjusts first, then lets set-amount answers override the adjusted total. Example: a
        /// spell with damage 3 and adjustments +2 and -1 previews 4, and a set answer of 2 then
        /// makes it 2.
        /// </summary>
        public int? GetDamageAmountPreview(int? damageAmount = null, SpellPlayerCardController spellToCast = null, DamageTargetController target = null, CastSpellActivation activation = null, bool duringCast = false, bool assumeMaximumPossible = true)
        {
            if (damageAmount == null && spellToCast != null)
            {
                damageAmount = spellToCast.Damage;
            }
            if (damageAmount != null)
            {
                damageAmount = AskForDamageAdjustmentAmount(damageAmount, spellToCast, target, activation, duringCast, assumeMaximumPossible);
                // The adjusted amount is what the set query receives, so controllers see the value
                // they would replace.
                int? setDamageAmount = AskForSetDamageAmount(damageAmount, spellToCast, target);
                if (setDamageAmount.HasValue)
                {
                    damageAmount = setDamageAmount.Value;
                }
            }
            return damageAmount;
        }
        /// <summary>
        /// Defaults to 1. The first controller that gives a non-null maximum replaces it.
        /// </summary>
        private int? AskForMaxNumberOfSpells(BreachController breach)
        {
            int? max = 1;
            KeyValuePair<BaseController, int?> firstController = AskControllersForFirstAnswer(AskType.MaxNumberOfSpellsForBreach, delegate (BaseController c)
            {
                return c.AskForMaxNumberOfSpellsForBreach(breach);
            });
            if(firstController.Value != null)
            {
                max = firstController.Value.Value;
            }
            return max;
        }
        /// <summary>
        /// Example: adjustments +1 and -2 give 5 + 1 - 2 = 4. The total is not clamped.
        /// </summary>
        private int AskForMageDrawHandSize(MageController mage)
        {
            int mageDrawAmount = 5;
            int bonus = AskForSum(AskType.AdjustMageDrawHandSize, delegate (BaseController c)
                {
                    return c.AskForMageDrawHandSizeAdjustment(mage);
                });
            return mageDrawAmount + bonus;
        }
        #endregion

        #region Trigger-Related-Methods
        /// <summary>
        /// Triggers are kept in insertion order, which is also their run order within one priority
        /// in DoAction. The returned handle can be passed to RemoveTrigger.
        /// </summary>
        public ITrigger AddTrigger<T>(BaseController source, Func<T, bool> criteria, Func<T, IEnumerator> response, TriggerTiming triggerTiming, TriggerPriority triggerPriority = TriggerPriority.Standard, bool isOutOfPlayTrigger = false) where T : GameAction
        {
            Trigger<T> trigger = new Trigger<T>(this, source, criteria, response, triggerTiming, triggerPriority, isOutOfPlayTrigger);
            _triggers.Add(trigger);
            return trigger;
        }
        public void RemoveTrigger(ITrigger trigger)
        {
            // Removing a trigger that is not registered does nothing.
            if (_triggers.Contains(trigger))
            {
                _triggers.Remove(trigger);
            }
        }
        public void RemoveTriggersForCard(CardController card, bool includeOutOfPlayTriggers = false)
        {
            // ToList takes a snapshot because RemoveTrigger edits _triggers during the loop.
            // Out-of-play triggers stay unless includeOutOfPlayTriggers is true.
            foreach(var trigger in _triggers.Where(t => t.Source == card && (includeOutOfPlayTriggers || !t.IsOutOfPlayTrigger)).ToList())
            {
                RemoveTrigger(trigger);
            }
        }
        #endregion

        /// <summary>
        /// One list of controllers per AskType. The constructor creates a list for every enum
        /// value, and AddToAskList fills them.
        /// </summary>
        private Dictionary<AskType, List<BaseController>> _askList;
        /// <summary>
        /// Cache behind StateControllers; it stays null until first access.
        /// </summary>
        private Dictionary<State, StateController> _stateControllers;
        /// <summary>
        /// RunCurrentState sets this and EnterNextState clears it before the change, so
        /// IsReadyToEnterNextState stays false until the new state has run.
        /// </summary>
        private bool _didRunCurrentState;
        private Dictionary<Location, LocationController> _locationControllers;
        /// <summary>
        /// Live activations in start order. StartActivation appends and StartDeactivation removes.
        /// </summary>
        private List<Activation> _activations;
        /// <summary>
        /// Filled by CreateCardControllers. Each card may be added only once.
        /// </summary>
        private Dictionary<Card, CardController> _cardControllers;
        private List<ITrigger> _triggers;
        /// <summary>
        /// The j-th filter in this invocation list guards the j-th handler of
        /// OnWillPerformActionInvoker, so both must be subscribed in the same order and number.
        /// </summary>
        public GameControllerShouldNotifyActionEvent OnShouldNotifyWillPerformActionInvoker;
        public delegate bool GameControllerShouldNotifyActionEvent(GameAction action);
        public GameControllerActionEvent OnWillPerformActionInvoker;
        public delegate IEnumerator GameControllerActionEvent(GameAction action);
        /// <summary>
        /// Paired by index with OnDidPerformActionInvoker, in the same way as the will-perform
        /// pair.
        /// </summary>
        public GameControllerShouldNotifyActionEvent OnShouldNotifyDidPerformActionInvoker;
        public GameControllerActionEvent OnDidPerformActionInvoker;
        public GameControllerSuggestSaveEvent OnSuggestSaveInvoker;
        public delegate void GameControllerSuggestSaveEvent();
        public GameControllerClearSaveEvent OnClearSaveInvoker;
        public delegate void GameControllerClearSaveEvent();
        public GameControllerActivationEvent OnActivationInvoker;
        public delegate void GameControllerActivationEvent(IEnumerable<Activation> activations);
        public GameControllerExclusiveActivationEvent OnExclusiveActivationInvoker;
        public delegate IEnumerator GameControllerExclusiveActivationEvent(IEnumerable<Activation> activations, ActivationGroup group);
        public GameControllerDeactivationEvent OnDeactivationInvoker;
        public delegate void GameControllerDeactivationEvent(IEnumerable<Activation> activations);
        public GameControllerActivationsEnabledChangedEvent OnActivationsEnabledChangedInvoker;
        public delegate void GameControllerActivationsEnabledChangedEvent(IEnumerable<Activation> activations);
        /// <summary>
        /// Host-supplied coroutine plumbing. Throughout this class a nested coroutine is passed to
        /// ExhaustCoroutine and then yielded through StartCoroutine, so both delegates must be set
        /// before any coroutine method runs.
        /// </summary>
        public GameControllerCoroutineRunner StartCoroutine;
        public GameControllerCoroutineExhauster ExhaustCoroutine;
        public delegate object GameControllerCoroutineRunner(IEnumerator coroutine);
        public delegate void GameControllerCoroutineExhauster(IEnumerator coroutine);
        #region Properties
        public Game Game { get; private set; }
        public bool IsGameOver { get { return GameOverEndingResult != null; } }
        public bool HasGameStarted { get; private set; }
        public EndingResult? GameOverEndingResult { get { return Game.GameOverEndingResult; } }
        public int TurnIndex { get { return Game.TurnIndex; } }
        public Random RNG { get { return Game.RNG; } }
        public Journal Journal { get { return Game.Journal; } }
        public DamageTargetController GraveholdController { get; private set; }
        /// <summary>
        /// Mages with no life value are ignored. The result is true as soon as any mage has life
        /// above 0.
        /// </summary>
        public bool DoMagesHaveAnyLife { get { return MageControllers.Where(m => m.Life != null).Any(m => m.Life.Value > 0); } }
        public bool CanDoActionsAndActivations
        {
            get
            {
                // With several mages who all have 0 or no life, actions and activations stop even
                // before a game over is recorded. Solo mode skips that check.
                return !IsGameOver && (IsSoloMode || DoMagesHaveAnyLife);
            }
        }
        /// <summary>
        /// Counts the mage controllers again on each access.
        /// </summary>
        public bool IsSoloMode { get { return MageControllers.Count() == 1; } }
        public bool AllowIntraStateSaving { get; set; }
        public bool ActivationUnsafeMode { get; set; }
        public IEnumerable<string> AllowedSupplyIdentifiers
        {
            get
            {
                return Game.AllowedSupplyIdentifiers;
            }
        }
        /// <summary>
        /// Resolved through the StateControllers indexer on each read, so the game's current State
        /// must be registered. It is null while Game.State is null.
        /// </summary>
        public StateController StateController { get { return FindStateController(Game.State); } }
        public Dictionary<State, StateController> StateControllers
        {
            get
            {
                // Built once: every turn taker's states, then the two shared states.
                // Dictionary.Add throws if a State is registered twice.
                if(_stateControllers == null)
                {
                    _stateControllers = new Dictionary<State, StateController>();
                    foreach (var c in TurnTakerControllers)
                    {
                        if(c != null && c.StateControllers != null)
                        {
                            foreach (var s in c.StateControllers)
                            {
                                if(s != null && s.State != null)
                                {
                                    _stateControllers.Add(s.State, s);
                                }
                            }
                        }
                    }
                    _stateControllers.Add(DetermineNextTurnStateController.State, DetermineNextTurnStateController);
                    _stateControllers.Add(GameSetupStateController.State, GameSetupStateController);
                }
                return _stateControllers;
            }
        }
        public bool IsReadyToEnterNextState
        {
            get
            {
                bool isGameRunning = !IsGameOver;
                bool noUnresolvedGameActions = !_unresolvedGameActions.Any();
                // Persistent activations never hold up the move; any other activation that is
                // enabled or ready to proceed does.
                IEnumerable<Activation> pendingResponses = Activations.Where(a => (a.IsEnabled || a.IsReadyToProceed()) && !a.IsPersistent);
                // All four conditions must hold: the game is running, the current state has
                // already run, no action is in the middle of DoAction, and no non-persistent
                // activation is pending.
                return isGameRunning && _didRunCurrentState && noUnresolvedGameActions && !pendingResponses.Any();

            }
        }
        public StateController DetermineNextTurnStateController { get; private set; }
        public StateController GameSetupStateController { get; private set; }
        /// <summary>
        /// Actions that have entered DoAction but not finished. Nested actions stack up here while
        /// their parent actions are still running.
        /// </summary>
        private List<GameAction> _unresolvedGameActions { get; set; }
        public bool HasRunCurrentState { get { return _didRunCurrentState; } }
        public Dictionary<Location, LocationController> LocationControllers
        {
            get
            {
                // Built once: turn-taker locations, the five shared locations, then any supply
                // sub-piles not yet present. Shared locations use Add, which throws on a duplicate
                // key, while sub-piles are checked first.
                if (_locationControllers == null)
                {
                    _locationControllers = new Dictionary<Location, LocationController>();
                    foreach (var c in TurnTakerControllers)
                    {
                        if (c != null && c.LocationControllers != null)
                        {
                            foreach (var l in c.LocationControllers)
                            {
                                if (l != null && l.Location != null)
                                {
                                    _locationControllers.Add(l.Location, l);
                                }
                            }
                        }
                    }
                    _locationControllers.Add(TurnOrderDeck.Location, TurnOrderDeck);
                    _locationControllers.Add(TurnOrderDiscard.Location, TurnOrderDiscard);
                    _locationControllers.Add(SupplyArea.Location, SupplyArea);
                    _locationControllers.Add(OutOfGame.Location, OutOfGame);
                    _locationControllers.Add(RevealArea.Location, RevealArea);
                    foreach(var l in SupplyArea.SubLocationControllers)
                    {
                        if (l != null && l.Location != null && !_locationControllers.ContainsKey(l.Location))
                        {
                            _locationControllers.Add(l.Location, l);
                        }
                    }
                }
                return _locationControllers;
            }
        }
        public LocationController TurnOrderDeck { get; private set; }
        public LocationController TurnOrderDiscard { get; private set; }
        public LocationController OutOfGame { get; private set; }
        public LocationController SupplyArea { get; private set; }
        public LocationController RevealArea { get; private set; }
        public IEnumerable<Activation> Activations { get { return _activations; } }
        public Dictionary<Card, CardController> CardControllers { get { return _cardControllers; } }
        /// <summary>
        /// Cast requires every card flagged as a nemesis card to be a NemesisCardController. A
        /// mismatch throws InvalidCastException during enumeration.
        /// </summary>
        public IEnumerable<NemesisCardController> NemesisCardControllers { get { return CardControllers.Values.Where(cc => cc.IsNemesisCard).Cast<NemesisCardController>(); } }
        public IEnumerable<PlayerCardController> PlayerCardControllers { get { return CardControllers.Values.Where(cc => cc.IsPlayerCard).Cast<PlayerCardController>(); } }
        /// <summary>
        /// Union drops any controller that appears in both the turn order deck and its discard.
        /// </summary>
        public IEnumerable<TurnOrderCardController> TurnOrderCards { get { return TurnOrderDeck.TurnOrderCardControllers.Union(TurnOrderDiscard.TurnOrderCardControllers); } }
        /// <summary>
        /// Union removes duplicates, so a target reachable both as a card and through another
        /// source is listed once.
        /// </summary>
        public IEnumerable<DamageTargetController> DamageTargetControllers { get { return CardControllers.Values.Where(ncc => ncc.IsTarget).Cast<DamageTargetController>().Union(TurnTakerControllers).Union(NemesisController.NemesisSpecificTargets); } }
        public int NumberOfMages { get { return Game.NumberOfMages; } }
        /// <summary>
        /// Mages come first and the nemesis last.
        /// </summary>
        public IEnumerable<TurnTakerController> TurnTakerControllers { get { return MageControllers.Union(new TurnTakerController[] { NemesisController }); } }
        public IEnumerable<MageController> MageControllers { get; private set; }
        public NemesisController NemesisController { get; private set; }
        public TurnTakerController TurnTakerController { get { return FindTurnTakerController(Game.TurnTaker); } }
        /// <summary>
        /// Null on a turn that belongs to the nemesis, since the as cast fails.
        /// </summary>
        public MageController MageController { get { return TurnTakerController as MageController; } }
        public IEnumerable<BreachController> BreachControllers { get { return MageControllers.SelectMany(m => m.BreachControllers); } }
        public List<ITrigger> Triggers { get { return _triggers; } }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Fields and ask lists are created before CreateControllers, so any AddToAskList call made
        /// while controllers are being built finds its list. A new controller starts with the game
        /// not started, intra-state saving on and unsafe mode off.
        /// </summary>
        public GameController(Game game)
        {
            Game = game;
            _activations = new List<Activation>();
            _askList = new Dictionary<AskType, List<BaseController>>();
            _unresolvedGameActions = new List<GameAction>();
            _triggers = new List<ITrigger>();
            foreach (AskType askType in Enum.GetValues(typeof(AskType)))
            {
                _askList.Add(askType, new List<BaseController>());
            }
            CreateControllers();
            HasGameStarted = false;
            AllowIntraStateSaving = true;
            ActivationUnsafeMode = false;
        }

        public void CreateControllers()
        {
            // Gravehold gets a plain damage target controller, and it is created first.
            GraveholdController = new DamageTargetController(this, Game.Gravehold);
            CreateLocationControllers();
            CreateNemesisController();
            CreateMageControllers();
            CreateStateControllers();
            // Card controllers are created last, after every location, turn taker and state
            // controller exists.
            CreateCardControllers(Game.Cards);
        }

        /// <summary>
        /// Runs only once, because HasGameStarted is set at the top. The flag must be set before
        /// EnterNextState is called, since that method does nothing until the game has started.
        /// </summary>
        public IEnumerator StartGame(bool continuingGame)
        {
            if (!HasGameStarted)
            {
                HasGameStarted = true;


                IEnumerator coroutine;
                if (continuingGame)
                {

                    // For a continued game, the code resumes the coroutine that was interrupted by
                    // this turn's last card reveal, provided that controller reports it as
                    // unfinished.
                    IEnumerable<BaseController> controllersWithCoroutines = FindControllersToAsk(AskType.CanContinueMidCoroutine);
                    NewCardKnowledgeJournalEntry lastKnowledgeReveal = FindJournalEntriesThisTurn<NewCardKnowledgeJournalEntry>(ckje => true).LastOrDefault();

                    // .Value requires every controller registered for CanContinueMidCoroutine to
                    // return a non-null HasContinuableCoroutineFinished.
                    if (lastKnowledgeReveal != null && lastKnowledgeReveal.RevealingSource != null && controllersWithCoroutines.Any(cc => !cc.HasContinuableCoroutineFinished().Value && cc.BaseModel == lastKnowledgeReveal.RevealingSource))
                    {
                        BaseController controllerToContinue = controllersWithCoroutines.Where(cc => !cc.HasContinuableCoroutineFinished().Value && cc.BaseModel == lastKnowledgeReveal.RevealingSource).First();
                        PlayCardJournalEntry lastCardPlay = FindJournalEntriesThisTurn<PlayCardJournalEntry>(pcje => true).LastOrDefault();
                        CastSpellJournalEntry lastSpellCast = FindJournalEntriesThisTurn<CastSpellJournalEntry>(pcje => true).LastOrDefault();

                        // If the unfinished controller is the card played last this turn, and the
                        // play source also has a continuable coroutine, the play source resumes
                        // with that card passed in.
                        if (controllerToContinue.IsCardController && lastCardPlay != null && lastCardPlay.CardPlayed == (controllerToContinue as CardController).Card && lastCardPlay.PlaySource != null && controllersWithCoroutines.Any(cc => cc.BaseModel == lastCardPlay.PlaySource))
                        {
                            coroutine = controllersWithCoroutines.Where(cc => cc.BaseModel == lastCardPlay.PlaySource).First().ContinueMidCoroutine(controllerToContinue);
                            ExhaustCoroutine(coroutine);
                            yield return StartCoroutine(coroutine);

                        }
                        else if(controllerToContinue.IsCardController && lastSpellCast != null && lastSpellCast.SpellCast == (controllerToContinue as CardController).Card && lastSpellCast.CastSource != null && controllersWithCoroutines.Any(cc => cc.BaseModel == lastSpellCast.CastSource))
                        {
                            // Same as above for the spell cast last this turn, resumed through its
                            // cast source.
                            coroutine = controllersWithCoroutines.Where(cc => cc.BaseModel == lastSpellCast.CastSource).First().ContinueMidCoroutine(controllerToContinue);
                            ExhaustCoroutine(coroutine);
                            yield return StartCoroutine(coroutine);
                        }
                        else
                        {
                            // Otherwise the controller resumes its own coroutine, with no caller
                            // passed in.
                            coroutine = controllerToContinue.ContinueMidCoroutine(null);
                            ExhaustCoroutine(coroutine);
                            yield return StartCoroutine(coroutine);
                        }

                    }

                }
                else if (StateController == null)
                {
                    // A new game has no current state yet, so GetNextStateController picks
                    // GameSetupStateController.
                    coroutine = EnterNextState();
                    ExhaustCoroutine(coroutine);
                    yield return StartCoroutine(coroutine);
                }
                else if (StateController.StateType == StateType.GameSetup)
                {
                    // A game loaded during setup runs setup again, then re-checks activations.
                    // Other continued states are left as loaded.
                    coroutine = RunCurrentState(continuingGame);
                    ExhaustCoroutine(coroutine);
                    yield return StartCoroutine(coroutine);
                    CheckForActivationEnabledChanges();
                }
            }
        }

        private void CreateLocationControllers()
        {
            SupplyArea = LocationControllerFactory.CreateInstance(this, Game.SupplyArea);
            TurnOrderDeck = LocationControllerFactory.CreateInstance(this, Game.TurnOrderDeck);
            TurnOrderDiscard = LocationControllerFactory.CreateInstance(this, Game.TurnOrderDiscard);
            OutOfGame = LocationControllerFactory.CreateInstance(this, Game.OutOfGame);
            RevealArea = LocationControllerFactory.CreateInstance(this, Game.RevealArea);
        }

        /// <summary>
        /// Can be called again with more cards; the dictionary is created only the first time.
        /// Dictionary.Add throws for a card that already has a controller.
        /// </summary>
        public void CreateCardControllers(IEnumerable<Card> cards)
        {
            if (_cardControllers == null)
            {
                _cardControllers = new Dictionary<Card, CardController>();
            }
            foreach (CardController cc in CardControllerFactory.CreateInstances(this, cards))
            {
                _cardControllers.Add(cc.Card, cc);
                // Out-of-play triggers are added for every card, and in-play triggers only for
                // cards that are already in play when their controller is created.
                cc.AddOutOfPlayTriggers();
                if (cc.IsInPlay)
                {
                    cc.AddInPlayCardTriggers();
                }
            }
        }

        private void CreateMageControllers()
        {
            // The as cast turns any controller that is not a MageController into null.
            MageControllers = TurnTakerControllerFactory.CreateInstances(this, Game.Mages).Select(ttc => ttc as MageController);
            foreach (MageController controller in MageControllers)
            {
                controller.AddTriggers();
            }
        }

        private void CreateNemesisController()
        {
            NemesisController = TurnTakerControllerFactory.CreateInstance(this, Game.Nemesis) as NemesisController;
            // The nemesis registers its triggers right after it is created, before the mages are
            // created.
            NemesisController.AddTriggers();
        }
        private void CreateStateControllers()
        {
            GameSetupStateController = StateControllerFactory.CreateInstance(this, Game.GameSetupState);
            DetermineNextTurnStateController = StateControllerFactory.CreateInstance(this, Game.DetermineNextTurnState);
        }
        /// <summary>
        /// Replaces a damage action with the same damage split point by point among matching
        /// targets. The original action is cancelled first, then the amount is dealt through
        /// separate DealDamage actions.
        /// </summary>
        public IEnumerator SplitDamage(BaseController source, DealDamageAction dealDamageAction, Func<DamageTargetController, bool> targetCriteria, Func<DamageTargetController, bool> autoSelectionCriteria = null)
        {
            int damageAmount = dealDamageAction.Amount;
            if (dealDamageAction.SourceSpellController != null)
            {
                // When the damage came from a cast activation, baseDamage is cleared so the
                // preview recomputes from the spell's own damage under that activation. Otherwise
                // the action's amount is adjusted. The preview runs with duringCast true and
                // assumeMaximumPossible false.
                CastSpellActivation castSpellActivation = dealDamageAction.SourceCastSpellAction != null ? dealDamageAction.SourceCastSpellAction.SourceCastSpellActivation : null;
                int? baseDamage = dealDamageAction.Amount;
                if(castSpellActivation != null)
                {
                    baseDamage = null;
                }
                int? preview = GetDamageAmountPreview(baseDamage, dealDamageAction.SourceSpellController, null, castSpellActivation, true, false);
                if(preview != null)
                {
                    damageAmount = preview.Value;
                }
            }
            IDamageSource damageSource = dealDamageAction.DamageSource;
            // notifyTriggers is false, so the cancel action runs without triggers but still
            // reaches the view.
            IEnumerator coroutine = DoAction(CancelAction(source, dealDamageAction), false, true);
            ExhaustCoroutine(coroutine);
            yield return StartCoroutine(coroutine);
            List<DamageTargetController> targets = DamageTargetControllers.Where(targetCriteria).ToList();
            if (targets.Any())
            {
                bool autoAssign = false;
                // Sum skips null life values. When the remaining life in total is no more than the
                // damage, every target can be finished off without any choice.
                if (targets.Sum(dt => dt.Life) <= damageAmount)
                {
                    autoAssign = true;
                }
                // Each pass deals damage once. Example: 5 damage against targets with 2 and 1 life
                // totals 3, so auto-assign is on. The first pass deals 2 to the first target and
                // the second pass deals 1 to the next. The list is then empty and the loop breaks
                // early.
                for (int i = damageAmount; i > 0; i--)
                {
                    int individualDamage = 1;
                    DamageTargetController target = null;
                    // The choice is also skipped when autoSelectionCriteria accepts every
                    // remaining target; then 1 point goes to the first target.
                    if (autoAssign || (autoSelectionCriteria != null && targets.All(dt => autoSelectionCriteria(dt))))
                    {
                        target = targets.First();
                        if (autoAssign)
                        {
                            individualDamage = target.Life.Value;
                        }
                        coroutine = DealDamage(source, damageSource, individualDamage, target, null, null, dealDamageAction);
                        ExhaustCoroutine(coroutine);
                        yield return StartCoroutine(coroutine);
                    }
                    else
                    {
                        List<SelectTargetActivation> storedResults = new List<SelectTargetActivation>();
                        // Otherwise the player picks a target for a single point. Example: 3
                        // damage against targets with 5 and 4 life means three separate choices.
                        coroutine = SelectTargetAndDealDamage(source, damageSource, 1, dt => targets.Contains(dt), SelectTargetReason.PlayerDealingDamage, storedResults, null, null, false, false, dealDamageAction);
                        ExhaustCoroutine(coroutine);
                        yield return StartCoroutine(coroutine);
                        SelectTargetActivation selectionResult = storedResults.FirstOrDefault();
                        if (selectionResult != null)
                        {
                            target = selectionResult.SelectedTarget;
                        }
                    }
                    // A target at 0 life or less is removed so it cannot be picked again. A null
                    // life compares as false, so that target stays.
                    if (target != null && target.Life <= 0)
                    {
                        targets.Remove(target);
                    }
                    if (!targets.Any())
                    {
                        break;
                    }
                    target = null;
                }
            }

        }

        /// <summary>
        /// Marks cards as known to the players and records a journal entry when something became
        /// newly known. A null action means everything in the reveal area. A single or bulk move
        /// into a non-deck location reveals the moved cards. A move into a deck reveals nothing.
        /// </summary>
        public void AssessCardKnowledge(GameAction action, BaseController revealingSource, List<LocationController> fromLocations = null)
        {
            if (fromLocations == null)
            {
                fromLocations = new List<LocationController>();
            }
            if (action == null)
            {
                IEnumerable<CardController> cardControllers = RevealArea.CardControllers;
                // Computed before the flags are set, because afterwards every card would report
                // KnownOrdering.
                bool newlyRevealed = cardControllers.Any(c => !c.KnownOrdering);
                foreach (CardController cc in cardControllers)
                {
                    cc.SetKnownExistence(true);
                    cc.SetKnownOrdering(true);
                }
                if (newlyRevealed)
                {
                    Journal.RecordNewCardKnowledgeJournalEntry(Game, revealingSource?.BaseModel, cardControllers.Select(cc => cc.Card).ToList());
                    // New knowledge clears older saves first. A new save is then suggested only if
                    // CheckShouldSaveUndoFile allows it at this point.
                    SuggestClearSaves();
                    if (CheckShouldSaveUndoFile(null, revealingSource))
                    {
                        SuggestSaveNow();
                    }
                }
            }
            else if (action is MoveCardAction)
            {
                MoveCardAction moveCard = action as MoveCardAction;
                // The source location is also checked by the deck rule at the end.
                fromLocations.Add(moveCard.FromLocationController);
                if (!moveCard.ToLocationController.IsDeck)
                {
                    // Read before SetKnownOrdering, which would otherwise hide the change.
                    bool knowledgeOfCardChanged = !moveCard.CardBeingMoved.KnownOrdering;
                    moveCard.CardBeingMoved.SetKnownExistence(true);
                    moveCard.CardBeingMoved.SetKnownOrdering(true);
                    if (knowledgeOfCardChanged)
                    {
                        Journal.RecordNewCardKnowledgeJournalEntry(Game, revealingSource?.BaseModel, moveCard.CardBeingMoved.Card.ToEnumerable().ToList());
                        SuggestClearSaves();
                        if (CheckShouldSaveUndoFile(null, revealingSource))
                        {
                            SuggestSaveNow();
                        }
                    }
                }
            }
            else if (action is BulkMoveCardsAction)
            {
                BulkMoveCardsAction bulkMove = action as BulkMoveCardsAction;
                fromLocations.Add(bulkMove.FromLocationController);
                if (!bulkMove.ToLocationController.IsDeck)
                {
                    // ToList materialises this before the flags change; otherwise the deferred
                    // Where would find no unknown cards afterwards.
                    IEnumerable<CardController> newlyKnown = bulkMove.CardsBeingMoved.Where(cc => !cc.KnownOrdering).ToList();
                    bool knowledgeHasChanged = newlyKnown.Any();
                    foreach (CardController cc in bulkMove.CardsBeingMoved)
                    {
                        cc.SetKnownExistence(true);
                        cc.SetKnownOrdering(true);
                    }
                    if (knowledgeHasChanged)
                    {
                        Journal.RecordNewCardKnowledgeJournalEntry(Game, revealingSource?.BaseModel, newlyKnown.Select(c => c.Card).ToList());
                        SuggestClearSaves();
                        if (CheckShouldSaveUndoFile(null, revealingSource))
                        {
                            SuggestSaveNow();
                        }
                    }
                }
            }
            else
            {
                Log.Warning("Unhandled Action type passed to GameController.AssessCardKnowledge");
            }
            // A deck whose cards all share one identifier and are all known to exist has a known
            // ordering, because every order looks the same. Example: a deck of 3 copies of one
            // card.
            foreach (LocationController l in fromLocations)
            {
                if (l.IsDeck)
                {
                    IEnumerable<CardController> cardControllers = l.CardControllers;
                    // An empty deck has 0 distinct identifiers, so it is skipped.
                    if (cardControllers.Select(cc => cc.Identifier).Distinct().Count() == 1)
                    {
                        if (cardControllers.All(cc => cc.KnownExistence))
                        {
                            foreach (CardController cc in cardControllers)
                            {
                                cc.SetKnownOrdering(true);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs one game action through its full pipeline. ExhaustMageAction and GameOverAction
        /// bypass the CanDoActionsAndActivations gate, so they run even when no mage has life or
        /// the game has ended. A null action is skipped, so a factory method's null result can be
        /// passed straight in.
        /// </summary>
        public IEnumerator DoAction(GameAction action, bool notifyTriggers = true, bool notifyView = true)
        {
            bool bypassCheck = action is ExhaustMageAction || action is GameOverAction;
            if ((action != null && CanDoActionsAndActivations) || bypassCheck)
            {
                // The action counts as unresolved until it finishes, which keeps
                // IsReadyToEnterNextState false in the meantime.
                _unresolvedGameActions.Add(action);
                if (notifyView && action.ShouldNotifyView())
                {
                    if (OnShouldNotifyWillPerformActionInvoker != null && OnWillPerformActionInvoker != null)
                    {
                        Delegate[] filters = OnShouldNotifyWillPerformActionInvoker.GetInvocationList();
                        Delegate[] handlers = OnWillPerformActionInvoker.GetInvocationList();
                        // Handlers run one at a time, and each is awaited before the next filter
                        // is asked.
                        for (int j = 0; j < filters.Length; j++)
                        {
                            if ((filters[j] as GameControllerShouldNotifyActionEvent)(action))
                            {
                                IEnumerator coroutine = (handlers[j] as GameControllerActionEvent)(action);
                                ExhaustCoroutine(coroutine);
                                yield return StartCoroutine(coroutine);
                            }
                        }
                    }
                }

                if (notifyTriggers)
                {
                    // Taken as a list first, so triggers added or removed while responses run do
                    // not change this pass. The run order is High, then Standard, then Low, each
                    // in insertion order.
                    List<ITrigger> releventTriggers = _triggers.Where(t => t.TriggerTiming == TriggerTiming.Before && t.DoesMatchTypeAndCriteria(action)).ToList();

                    IEnumerable<ITrigger> highPriorityTriggers = releventTriggers.Where(t => t.TriggerPriority == TriggerPriority.High);
                    IEnumerable<ITrigger> standardPriorityTriggers = releventTriggers.Where(t => t.TriggerPriority == TriggerPriority.Standard);
                    IEnumerable<ITrigger> lowPriorityTriggers = releventTriggers.Where(t => t.TriggerPriority == TriggerPriority.Low);

                    foreach (var trigger in highPriorityTriggers)
                    {
                        IEnumerator triggerInstance = trigger.RunTrigger(action);
                        ExhaustCoroutine(triggerInstance);
                        yield return StartCoroutine(triggerInstance);
                    }
                    foreach (var trigger in standardPriorityTriggers)
                    {
                        IEnumerator triggerInstance = trigger.RunTrigger(action);
                        ExhaustCoroutine(triggerInstance);
                        yield return StartCoroutine(triggerInstance);
                    }
                    foreach (var trigger in lowPriorityTriggers)
                    {
                        IEnumerator triggerInstance = trigger.RunTrigger(action);
                        ExhaustCoroutine(triggerInstance);
                        yield return StartCoroutine(triggerInstance);
                    }
                }
                // A Before trigger may end the game, and in that case the action is not performed.
                if (!IsGameOver)
                {
                    // When IsSuccessful is false the action body is skipped and only the cleanup
                    // in the else branch runs.
                    if (action.IsSuccessful)
                    {
                        // IsFinished brackets the action's own work: false while it runs, true
                        // after.
                        action.SetIsFinished(false);
                        if (action.ShouldUseCoroutines)
                        {
                            IEnumerator coroutine = action.DoActionUsingCoroutines();
                            ExhaustCoroutine(coroutine);
                            yield return StartCoroutine(coroutine);
                        }
                        else
                        {
                            action.DoAction();
                        }
                        action.SetIsFinished(true);
                        // A GameOverAction still notifies the view and runs its After triggers
                        // even though it has just ended the game.
                        if (!IsGameOver || action is GameOverAction)
                        {
                            if (notifyView && action.ShouldNotifyView())
                            {
                                if (OnShouldNotifyDidPerformActionInvoker != null && OnDidPerformActionInvoker != null)
                                {
                                    Delegate[] filters = OnShouldNotifyDidPerformActionInvoker.GetInvocationList();
                                    Delegate[] handlers = OnDidPerformActionInvoker.GetInvocationList();
                                    for (int j = 0; j < filters.Length; j++)
                                    {
                                        if ((filters[j] as GameControllerShouldNotifyActionEvent)(action))
                                        {
                                            IEnumerator coroutine = (handlers[j] as GameControllerActionEvent)(action);
                                            ExhaustCoroutine(coroutine);
                                            yield return StartCoroutine(coroutine);
                                        }
                                    }
                                }
                            }

                            if (notifyTriggers)
                            {
                                // Same snapshot and priority order as the Before pass, now for
                                // After triggers.
                                List<ITrigger> releventTriggers = _triggers.Where(t => t.TriggerTiming == TriggerTiming.After && t.DoesMatchTypeAndCriteria(action)).ToList();

                                IEnumerable<ITrigger> highPriorityTriggers = releventTriggers.Where(t => t.TriggerPriority == TriggerPriority.High);
                                IEnumerable<ITrigger> standardPriorityTriggers = releventTriggers.Where(t => t.TriggerPriority == TriggerPriority.Standard);
                                IEnumerable<ITrigger> lowPriorityTriggers = releventTriggers.Where(t => t.TriggerPriority == TriggerPriority.Low);


                                foreach (var trigger in highPriorityTriggers)
                                {
                                    IEnumerator triggerInstance = trigger.RunTrigger(action);
                                    ExhaustCoroutine(triggerInstance);
                                    yield return StartCoroutine(triggerInstance);
                                }
                                foreach (var trigger in standardPriorityTriggers)
                                {
                                    IEnumerator triggerInstance = trigger.RunTrigger(action);
                                    ExhaustCoroutine(triggerInstance);
                                    yield return StartCoroutine(triggerInstance);
                                }
                                foreach (var trigger in lowPriorityTriggers)
                                {
                                    IEnumerator triggerInstance = trigger.RunTrigger(action);
                                    ExhaustCoroutine(triggerInstance);
                                    yield return StartCoroutine(triggerInstance);
                                }
                            }

                            // The save suggestion comes after the view has seen the result and
                            // after the After triggers, which a continued game does not run again.
                            if (action.ShouldSaveAfterAction())
                            {
                                SuggestSaveNow();
                            }
                            // Removed from the unresolved list before AfterAction and the
                            // game-over check, so a nested GameOver action sees this action as
                            // resolved.
                            _unresolvedGameActions.Remove(action);
                            if (!IsGameOver && action.UsesAfterAction)
                            {
                                IEnumerator afterCo = action.AfterAction();
                                ExhaustCoroutine(afterCo);
                                yield return StartCoroutine(afterCo);
                            }
                            // A game-over result runs a nested GameOverAction through this same
                            // method.
                            EndingResult? result = CheckForGameOver(action);
                            if (result.HasValue)
                            {
                                IEnumerator coroutine = DoAction(GameOver(null, result.Value));
                                ExhaustCoroutine(coroutine);
                                yield return StartCoroutine(coroutine);
                            }
                            // Activations are re-checked once the action and its follow-ups are
                            // done.
                            CheckForActivationEnabledChanges(action);
                        }
                    }
                    else
                    {
                        // An unsuccessful action still leaves the unresolved list and still gets
                        // its AfterAction, even if the game has not ended.
                        _unresolvedGameActions.Remove(action);
                        if (action.UsesAfterAction)
                        {
                            IEnumerator afterCo = action.AfterAction();
                            ExhaustCoroutine(afterCo);
                            yield return StartCoroutine(afterCo);
                        }
                    }
                }
            }
        }
        #endregion Constructors

        #region Save Events
        /// <summary>
        /// Calls each subscriber in turn. With no subscribers nothing happens.
        /// </summary>
        public void SuggestSaveNow()
        {
            if (OnSuggestSaveInvoker != null)
            {
                foreach (Delegate d in OnSuggestSaveInvoker.GetInvocationList())
                {
                    (d as GameControllerSuggestSaveEvent)();
                }
            }
        }
       /// <summary>
       /// Calls each clear-save subscriber in turn. AssessCardKnowledge calls it before it suggests
       /// any new save.
       /// </summary>
       public void SuggestClearSaves()
        {
            if (OnClearSaveInvoker != null)
            {
                foreach (Delegate d in OnClearSaveInvoker.GetInvocationList())
                {
                    (d as GameControllerClearSaveEvent)();
                }
            }
        }
        #endregion Save Events

        #region Game Action Methods
        /// <summary>
        /// Factory methods in this region only build actions, and nothing changes until the result
        /// is passed to DoAction. Null inputs give null, which DoAction skips.
        /// </summary>
        public GameAction MoveCard(BaseController source, CardController card, LocationController destination, MoveCardReason reason, int? index = null, List<LocationController> additionalDestinations = null)
        {
            if (card != null)
            {
                return new MoveCardAction(this, source, card, destination, reason, index, additionalDestinations);
            }
            return null;
        }
        public GameAction DestroyCard(BaseController source, CardController card, TurnTakerController responsibleTurnTaker = null)
        {

            if (card != null)
            {
                return new DestroyCardAction(this, source, card, responsibleTurnTaker);
            }
            return null;
        }
        /// <summary>
        /// Discards one card, then lets pending discard prompts in its former location resolve
        /// automatically. The location is read before the move, because the card leaves it.
        /// </summary>
        public IEnumerator DiscardCard(BaseController source, CardController card, List<DiscardCardAction> storedResults = null, bool isOptional = false, LocationController destination = null)
        {
            if (card != null)
            {
                LocationController originalLocation = card.OwnerLocationController;
                DiscardCardAction action = new DiscardCardAction(this, source, card, destination);
                // The action is recorded before it runs, so callers see it even if it does not
                // succeed.
                storedResults?.Add(action);
                IEnumerator coroutine = DoAction(action);
                ExhaustCoroutine(coroutine);
                yield return StartCoroutine(coroutine);
                coroutine = CheckForAutoDiscardPlayerCards(originalLocation, isOptional);
                ExhaustCoroutine(coroutine);
                yield return StartCoroutine(coroutine);
            }
        }
        /// <summary>
        /// Moves cards to their own discard destinations, one bulk move per destination. Cards
        /// without a destination are not moved. Afterwards each location the cards left is checked
        /// for automatic discards.
        /// </summary>
        public IEnumerator DiscardCards(BaseController source, IEnumerable<CardController> cards, MoveCardReason reason, List<BulkMoveCardsAction> storedResults = null, bool isOptional = false)
        {
            if (cards != null)
            {
                // GroupBy reads the cards when the loop below begins, before any move runs.
                var groups = cards.Where(c => c.DiscardDestination != null).GroupBy(c => c.DiscardDestination);
                // The locations the cards leave, for the auto-discard check after the moves.
                var fromLocations = cards.Where(c => c.OwnerLocationController != null).Select(c => c.OwnerLocationController).Distinct().ToList();
                foreach (var group in groups)
                {
                    LocationController discardDestination = group.First().DiscardDestination;
                    if (discardDestination != null)
                    {
                        BulkMoveCardsAction action = new BulkMoveCardsAction(this, source, group, discardDestination, reason);
                        storedResults?.Add(action);
                        IEnumerator moveCoroutine = DoAction(action);
                        ExhaustCoroutine(moveCoroutine);
                        yield return StartCoroutine(moveCoroutine);
                    }
                }
                foreach (LocationController owner in fromLocations)
                {
                    IEnumerator coroutine = CheckForAutoDiscardPlayerCards(owner, isOptional);
                    ExhaustCoroutine(coroutine);
                    yield return StartCoroutine(coroutine);
                }

            }
        }
        /// <summary>
        /// Empty input gives null. shouldAssessCardKnowledge is passed on to the action.
        /// </summary>
        public GameAction BulkMoveCards(BaseController source, IEnumerable<CardController> cards, LocationController destination, MoveCardReason reason, bool shouldAssessCardKnowledge = true)
        {
            if (cards.Any())
            {
                return new BulkMoveCardsAction(this, source, cards, destination, reason, null, shouldAssessCardKnowledge);
            }
            return null;
        }
        public IEnumerator AdjustNemesisTokens(BaseController source, int adjustment, List<AdjustNemesisTokensAction> storedResults = null, bool notifyView = true)
        {
            // Recorded before running, like the other storedResults helpers. notifyView can hide
            // the change from the view.
            AdjustNemesisTokensAction action = new AdjustNemesisTokensAction(this, source, adjustment);
            storedResults?.Add(action);
            IEnumerator coroutine = DoAction(action, notifyView: notifyView);
            ExhaustCoroutine(coroutine);
            yield return StartCoroutine(coroutine);
        }
        public GameAction ShuffleCards(BaseController source, LocationController locationToShuffle)
        {
            // An empty location gives null, so there is no shuffle with nothing to shuffle.
            if (locationToShuffle.CardControllers.Any())
            {
                return new ShuffleCardsAction(this, source, locationToShuffle);
            }
            return null;
        }
        public GameAction AdjustAetherAmount(BaseController source, MageController mageController, int aetherAmount, IEnumerable<AetherType> spendAetherTypes)
        {
            return new AdjustAetherAmountAction(this, source, mageController, aetherAmount, spendAetherTypes);
        }
        /// <summary>
        /// A negative amount is flipped and logged, so passing -3 or 3 both spend 3. The aether is
        /// then adjusted by the negative amount.
        /// </summary>
        public GameAction SpendAether(BaseController source, MageController mageController, int amountToSpend, IEnumerable<AetherType> spendAetherTypes)
        {
            if (amountToSpend < 0)
            {
                Log.Warning($"{source?.Title} called SpendAether() with a negative value. Auto-correcting to {-amountToSpend}.");
                amountToSpend = -amountToSpend;
            }
            return AdjustAetherAmount(source, mageController, -amountToSpend, spendAetherTypes);
        }
        /// <summary>
        /// A mustBeSpentOn type restricts the gained aether to that type. Null gives unrestricted
        /// aether.
        /// </summary>
        public GameAction GainAether(BaseController source, MageController mageController, int amount, AetherType? mustBeSpentOn = null)
        {
            IEnumerable<AetherType> aether = null;
            if (mustBeSpentOn != null)
            {
                aether = mustBeSpentOn.Value.ToEnumerable();
            }
            return AdjustAetherAmount(source, mageController, amount, aether);
        }
        /// <summary>
        /// Uses the action constructor without an amount, unlike AdjustAetherAmount.
        /// </summary>
        public GameAction ResetAether(BaseController source, MageController mageController)
        {
            return new AdjustAetherAmountAction(this, source, mageController);
        }
        /// <summary>
        /// Asks the player for a target and deals the damage when at least one matching target can
        /// be damaged, or when evenIfNoDamage is set. If none can be damaged, no choice is offered
        /// and the damage goes straight to the first matching target. With no matching targets
        /// nothing happens.
        /// </summary>
        public IEnumerator SelectTargetAndDealDamage(BaseController source, IDamageSource damageSource, int damageAmount, Func<DamageTargetController, bool> targetCriteria, SelectTargetReason reason = SelectTargetReason.PlayerToSufferDamage,  List<SelectTargetActivation> storedResultsSelectTarget = null, List<DealDamageAction> storedResultsDealDamage = null, List<BreachController> sourceBreachControllers = null, bool evenIfNoDamage = false, bool isOptional = false, DealDamageAction originalDamageAction = null)
        {
            if (storedResultsSelectTarget == null)
            {
                storedResultsSelectTarget = new List<SelectTargetActivation>();
            }
            List<DamageTargetController> targetControllers = DamageTargetControllers.Where(targetCriteria).ToList();
            // CanDealDamage is asked per target with the full amount, and one yes is enough to
            // show the prompt.
            if (evenIfNoDamage || targetControllers.Any(t => CanDealDamage(damageSource, damageAmount, t)))
            {
                DamageTargetController damageTarget = null;
                IEnumerator coroutine = ActivateSelectTarget(source, storedResultsSelectTarget, damageSource, damageAmount, targetCriteria, reason, isOptional: isOptional);
                ExhaustCoroutine(coroutine);
                yield return StartCoroutine(coroutine);
                // Only the first stored selection is read, so a caller that passes a list with
                // earlier entries gets the earliest one.
                SelectTargetActivation selectResult = storedResultsSelectTarget.FirstOrDefault();
                if(selectResult != null && selectResult.SelectedTarget != null)
                {
                    damageTarget = selectResult.SelectedTarget;
                }
                if (damageTarget != null)
                {
                    coroutine = DealDamage(source, damageSource, damageAmount, damageTarget, null, sourceBreachControllers, originalDamageAction);
                    ExhaustCoroutine(coroutine);
                    yield return StartCoroutine(coroutine);
                }
            }
            else if(targetControllers.Any())
            {
                IEnumerator coroutine = DealDamage(source, damageSource, damageAmount, targetControllers.First(), null, sourceBreachControllers, originalDamageAction);
                ExhaustCoroutine(coroutine);
                yield return StartCoroutine(coroutine);
            }
        }
        #endregion Game Action Methods
        #region Activations
        /// <summary>
        /// Without explicit decision makers, cards that are all owned player cards are decided by
        /// their distinct owning mages. Any other mix of cards keeps null.
        /// </summary>
        public IEnumerator ActivateSelectCard(BaseController source, List<SelectCardActivation> storedResults, IEnumerable<CardController> cardChoices, SelectCardReason reason, IEnumerable<MageController> decisionMakers = null, bool isOptional = false, int? amount = null)
        {
            if (decisionMakers == null)
            {
                if (cardChoices.All(cc => cc.IsPlayerCard && cc.OwnerTurnTakerController != null))
                {
                    decisionMakers = cardChoices.Select(cc => cc.OwnerTurnTakerController.ToMage()).Distinct();
                }
            }

            SelectCardActivation activation = new SelectCardActivation(this, source, decisionMakers, cardChoices, reason, isOptional, amount);
            storedResults?.Add(activation);
            // ActivateExclusive may resolve the selection at once when there is only one choice.
            IEnumerator coroutine = ActivateExclusive(source, activation.ToEnumerable(), isOptional: isOptional);
            ExhaustCoroutine(coroutine);
            yield return StartCoroutine(coroutine);
        }
        public IEnumerator ActivateSelectEffect(BaseController source, IEnumerable<Effect> choices, List<SelectEffectActivation> storedResults = null, IEnumerable<MageController> decisionMakers = null, IEnumerable<CardController> associatedCards = null)
        {
            SelectEffectActivation selection = new SelectEffectActivation(this, source, decisionMakers, choices, associatedCards);
            storedResults?.Add(selection);
            IEnumerator coroutine = ActivateExclusive(source, selection.ToEnumerable());
            ExhaustCoroutine(coroutine);
            yield return StartCoroutine(coroutine);
        }
        public IEnumerator ActivateSelectBreach(BaseController source, List<SelectBreachActivation> storedResults, IEnumerable<BreachController> choices, SelectBreachReason reason, IEnumerable<MageController> decisionMakers = null, bool isOptional = false)
        {
            SelectBreachActivation activation = new SelectBreachActivation(this, source, decisionMakers, choices, reason, isOptional);
            storedResults?.Add(activation);
            IEnumerator coroutine = ActivateExclusive(source, activation.ToEnumerable());
            ExhaustCoroutine(coroutine);
            yield return StartCoroutine(coroutine);
        }
        public IEnumerator ActivateSelectTurnTaker(BaseController source, List<SelectTurnTakerActivation> storedResults, IEnumerable<TurnTakerController> turnTakerChoices, SelectTurnTakerReason reason, IEnumerable<MageController> decisionMakers = null, bool isOptional = false, int? amount = null)
        {
            SelectTurnTakerActivation activation = new SelectTurnTakerActivation(this, source, decisionMakers, turnTakerChoices, reason, isOptional, amount);
            storedResults?.Add(activation);
            IEnumerator coroutine = ActivateExclusive(source, activation.ToEnumerable());
            ExhaustCoroutine(coroutine);
            yield return StartCoroutine(coroutine);
        }
        /// <summary>
        /// Repeats select-then-act numberOfTurnTakers times. Each round reads the i-th stored
        /// selection, because each call appends one activation.
        /// </summary>
        public IEnumerator SelectTurnTakersAndDoAction(BaseController source, List<TurnTakerController> turnTakerChoices, Func<TurnTakerController, IEnumerator> actionWithTurnTaker, SelectTurnTakerReason selectTurnTakerReason, List<SelectTurnTakerActivation> storedResultsSelection = null, int numberOfTurnTakers = 1, IEnumerable<MageController> decisionMakers = null, bool isOptional = false, bool eliminateOptions = true, int? amount = null)
        {
            if (storedResultsSelection == null)
            {
                storedResultsSelection = new List<SelectTurnTakerActivation>();
            }
            // With a single mage, eliminateOptions is forced off, so chosen turn takers stay in
            // the list and can be chosen again.
            if (NumberOfMages == 1)
            {
                eliminateOptions = false;
            }
            for (int i = 0; i < numberOfTurnTakers; i++)
            {
                if (turnTakerChoices.Any())
                {
                    IEnumerator coroutine = ActivateSelectTurnTaker(source, storedResultsSelection, turnTakerChoices, selectTurnTakerReason, decisionMakers, isOptional, amount);
                    ExhaustCoroutine(coroutine);
                    yield return StartCoroutine(coroutine);


                    TurnTakerController selected = GetSelectedTurnTaker(storedResultsSelection, i);
                    if (selected != null)
                    {
                        coroutine = actionWithTurnTaker(selected);
                        ExhaustCoroutine(coroutine);
                        yield return StartCoroutine(coroutine);
                        if (eliminateOptions)
                        {
                            // Removes the turn taker from the caller's own list, and the caller
                            // will see that change.
                            turnTakerChoices.Remove(selected);
                        }
                    }
                }
                else
                {
                    Log.Warning("Attempted action without providing any viable choices.");
                    break;
                }
            }
        }
        /// <summary>
        /// Deals damage to a given target, or asks for one. A non-positive amount returns at once
        /// unless the source is a CastSpellAction whose preview is non-null.
        /// </summary>
        public IEnumerator DealDamage(BaseController source, IDamageSource damageSource, int damageAmount, DamageTargetController target = null, List<DealDamageAction> storedResults = null, List<BreachController> castingBreaches = null, DealDamageAction originalDamageAction = null)
        {
            if(damageAmount <= 0)
            {
                if(!(source is CastSpellAction))
                {
                    yield break;
                }
                int? preview = GetDamageAmountPreview(null, (source as CastSpellAction).SpellBeingCast, target, (source as CastSpellAction).SourceCastSpellActivation, false, true);
                if(preview == null)
                {
                    yield break;
                }
            }
            if (target != null)
            {
                DealDamageAction dealDamage = new DealDamageAction(this, source, damageSource, damageAmount, target, castingBreaches, true, originalDamageAction);
                storedResults?.Add(dealDamage);
                IEnumerator coroutine = DoAction(dealDamage);
                ExhaustCoroutine(coroutine);
                yield return StartCoroutine(coroutine);
            }
            else
            {
                Func<DamageTargetController, bool> targetCriteria = t => true;
                SelectTargetReason reason = SelectTargetReason.PlayerDealingDamage;
                // Without a target, the target pool depends on the damage source. Damage from a
                // mage or a player card may hit the nemesis, its cards and its specific targets.
                // Nemesis-side damage hits mages and uses PlayerToSufferDamage. Any other source
                // may hit any target.
                if (damageSource.IsMage || damageSource.IsPlayerCard)
                {
                    targetCriteria = t => t.IsNemesis || t.IsNemesisCard || t.IsNemesisSpecificTarget;
                }
                else if(damageSource.IsNemesis || damageSource.IsNemesisCard)
                {
                    reason = SelectTargetReason.PlayerToSufferDamage;
                    targetCriteria = t => t.IsMage;
                }
                IEnumerator coroutine = SelectTargetAndDealDamage(source, damageSource, damageAmount, targetCriteria, reason, null, null, castingBreaches, false, false, originalDamageAction);
                ExhaustCoroutine(coroutine);
                yield return StartCoroutine(coroutine);
            }
        }
        public GameAction GainLife(BaseController source, DamageTargetController target, int lifeToGain)
        {
            // A mage that cannot gain life gets null, which DoAction skips. A non-mage target
            // always gets an action.
            if (!target.IsMage || (target as MageController).CanGainLife)
            {
                return new GainLifeAction(this, source, target, lifeToGain);
            }
            return null;
        }
        public GameAction SetMaxLife(BaseController source, DamageTargetController target, int? newMaxLife, bool adjustCurrentLife = false)
        {
            return new SetMaxLifeAction(this, source, target, newMaxLife, adjustCurrentLife);
        }
        public GameAction UseAbility(BaseController source, MageController mageToUseAbility)
        {
            return new UseAbilityAction(this, source, mageToUseAbility);
        }
        public GameAction GameOver(BaseController source, EndingResult endingResult)
        {
            return new GameOverAction(this, source, endingResult);
        }
        public GameAction ChangeState(BaseController source, StateController toStateController)
        {
            return new ChangeStateAction(this, source, toStateController);
        }
        public GameAction AdjustDamageAmount(BaseController source, DealDamageAction dealDamageAction, int adjustment, bool setToValue = false)
        {
            // An adjustment of 0 gives null, even when setToValue is set.
            if (adjustment != 0)
            {
                return new AdjustDamageAction(this, source, dealDamageAction, adjustment, setToValue);
            }
            return null;
        }
        /// <summary>
        /// Draws what the deck holds, then moves the whole discard into the deck and draws the
        /// rest. Example: drawing 5 with 3 in the deck and 4 in the discard draws 3, moves 4, then
        /// draws 2. No shuffle happens here.
        /// </summary>
        public IEnumerator DrawCards(BaseController source, MageController mage, int numberOfCards, List<DrawCardsAction> storedResults = null)
        {
            int firstDraw = Math.Min(numberOfCards, mage.Deck.NumberOfCards);
            IEnumerator coroutine = null;
            if (firstDraw > 0)
            {
                DrawCardsAction action = new DrawCardsAction(this, source, mage, firstDraw);
                storedResults?.Add(action);
                coroutine = DoAction(action);
                ExhaustCoroutine(coroutine);
                yield return StartCoroutine(coroutine);
            }
            if (numberOfCards > firstDraw)
            {
                // An empty discard gives a null bulk move, which DoAction skips. The second draw
                // is then 0 and is skipped too.
                GameAction bulkMove = BulkMoveCards(source, mage.Discard.CardControllers, mage.Deck, MoveCardReason.ReplenishDeckWithDiscard);
                coroutine = DoAction(bulkMove);
                ExhaustCoroutine(coroutine);
                yield return StartCoroutine(coroutine);

                // Capped again by the deck, so a short discard gives a partial draw. Example: 5
                // wanted, 3 drawn, 1 refilled gives a second draw of 1.
                int secondDraw = Math.Min(numberOfCards - firstDraw, mage.Deck.NumberOfCards);
                if (secondDraw > 0)
                {
                    DrawCardsAction action = new DrawCardsAction(this, source, mage, secondDraw);
                    storedResults?.Add(action);
                    coroutine = DoAction(action);
                    ExhaustCoroutine(coroutine);
                    yield return StartCoroutine(coroutine);
                }
            }
        }
        public GameAction PlayCard(BaseController source, CardController cardController, LocationController toLocationController = null)
        {
            if (toLocationController == null)
            {
                // Null when the card has no owning turn taker.
                toLocationController = cardController.OwnerTurnTakerController?.PlayArea;
            }
            return new PlayCardAction(this, source, cardController, toLocationController);
        }
        public GameAction Unleash(BaseController source)
        {
            return new UnleashAction(this, source);
        }
        public GameAction FocusBreach(BaseController source, BreachController breachController)
        {
            // A Rotation above 0 focuses the breach; otherwise it is opened instead.
            if(breachController.Rotation > 0)
            {
                return new FocusBreachAction(this, source, breachController);
            }
            return OpenBreach(source, breachController);
        }
        public GameAction OpenBreach(BaseController source, BreachController breachController)
        {
            return new OpenBreachAction(this, source, breachController);
        }
        public GameAction ResolveEffect(BaseController source, CardController cardController, EffectType? effectType = null, MageController mageResolvingEffect = null)
        {
            return new ResolveEffectAction(this, source, cardController, effectType, mageResolvingEffect);
        }
        public GameAction CastSpell(BaseController source, MageController mageCastingSpell, SpellPlayerCardController spellController, DamageTargetController damageTarget, bool discardBeforeCast = true)
        {
            return new CastSpellAction(this, source, mageCastingSpell, spellController, damageTarget, discardBeforeCast);
        }
        public GameAction PrepSpell(BaseController source, MageController magePreppingSpell, PlayerCardController spellController, BreachController destinationBreach, List<BreachController> additionalBreaches = null)
        {
            // A card that is not a spell gets null and a warning.
            if (spellController is SpellPlayerCardController)
            {
                SpellPlayerCardController spell = spellController as SpellPlayerCardController;
                return new PrepSpellAction(this, source, magePreppingSpell, spell, destinationBreach, additionalBreaches);
            }
            Log.Warning("Attempted to prep a non-spell card to a breach");
            return null;
        }
        public GameAction AdjustCharges(BaseController source, MageController mageToCharge, int amount, bool isLosing = false)
        {
            return new AdjustChargesAction(this, source, mageToCharge, amount, isLosing);
        }
        public GameAction GainCard(BaseController source, LocationController supplyPile, MageController mageGainingCard, LocationController destination = null)
        {
            return new GainCardAction(this, source, supplyPile, mageGainingCard, destination);
        }
        public GameAction AdjustPowerCount(BaseController source, NemesisCardController powerCard, int adjustmentValue = -1)
        {
            return new AdjustPowerTokensAction(this, source, powerCard, adjustmentValue);
        }
        public GameAction ExhaustMage(BaseController source, MageController mageToExhaust)
        {
            return new ExhaustMageAction(this, source, mageToExhaust);
        }
        public GameAction DestroyBreach(BaseController source, BreachController breach)
        {
            if (breach != null)
            {
                return new DestroyBreachAction(this, source, breach);
            }
            return null;
        }
        public GameAction AdjustBreachFocusOpenCost(BaseController source, IEnumerable<BreachController> breaches, int adjustment)
        {
            return new AdjustBreachFocusOpenCostAction(this, source, breaches, adjustment);
        }
        public GameAction CancelAction(BaseController source, GameAction actionToCancel)
        {
            return new CancelAction(this, source, actionToCancel);
        }

        public GameAction RevealCards(BaseController source, IEnumerable<CardController> cardsToReveal, bool hasFollowUpAction = false, bool shouldAssessCardKnowledge = true)
        {
            if (cardsToReveal.Any())
            {
                return new RevealCardsAction(this, source, cardsToReveal, hasFollowUpAction, shouldAssessCardKnowledge);
            }
            return null;
        }
        public GameAction AddNemesisSpecificTarget(BaseController source, int maxLife, string targetIdentifier, string targetTitle)
        {
            return new AddNemesisSpecificTargetAction(this, source, maxLife, targetIdentifier, targetTitle);
        }
        public GameAction AddNemesisSpecificTarget(BaseController source, DamageTargetController damageTargetController)
        {
            return new AddNemesisSpecificTargetAction(this, source, damageTargetController);
        }
        public GameAction RemoveNemesisSpecificTarget(BaseController source, DamageTargetController damageTargetController)
        {
            return new RemoveNemesisSpecificTargetAction(this, source, damageTargetController);
        }
        /// <summary>
        /// A null count reveals the whole location. If a deck runs short, its discard pile is moved
        /// in and the shortfall is revealed. Example: 3 requested with 1 in the deck reveals 1,
        /// refills, then reveals 2. Card knowledge is assessed once at the end rather than per
        /// reveal action. The nemesis deck never refills.
        /// </summary>
        public IEnumerator RevealTopCardsOfLocation(BaseController source, LocationController location, int? numberOfCards = 1, List<RevealCardsAction> storedResults = null, bool hasFollowUpAction = false, bool shouldAssessCardKnowledge = true)
        {
            IEnumerable<CardController> cardsToReveal;
            if (numberOfCards.HasValue)
            {
                cardsToReveal = location.GetTopCards(numberOfCards.Value);
            }
            else
            {
                cardsToReveal = location.CardControllers;
            }
            if (cardsToReveal.Any())
            {
                // Passes false so the reveal action does not assess knowledge itself.
                GameAction action = RevealCards(source, cardsToReveal, hasFollowUpAction, false);
                if (action != null && action is RevealCardsAction)
                {
                    storedResults?.Add(action as RevealCardsAction);
                }
                IEnumerator coroutine = DoAction(action);
                ExhaustCoroutine(coroutine);
                yield return StartCoroutine(coroutine);
            }
            // Subtracting from a null count keeps it null. Example: 3 requested with 1 revealed
            // gives 2 remaining.
            int? revealsRemaining = numberOfCards - cardsToReveal.Count();
            // The refill happens only for decks other than the nemesis deck, and only when a
            // whole-location reveal found nothing or a counted reveal came up short.
            if (location.IsDeck && location != NemesisController.Deck && ((!revealsRemaining.HasValue && !cardsToReveal.Any()) || (revealsRemaining != null && revealsRemaining > 0)))
            {
                LocationController discard;
                if (location == TurnOrderDeck)
                {
                    discard = TurnOrderDiscard;
                }
                else
                {
                    // Any other deck takes its owning turn taker's discard.
                    discard = location.OwnerTurnTakerController.Discard;
                }

                GameAction bulkMove = BulkMoveCards(source, discard.CardControllers, location, MoveCardReason.ShuffleCardsIntoLocation, false);
                IEnumerator coroutine = DoAction(bulkMove);
                ExhaustCoroutine(coroutine);
                yield return StartCoroutine(coroutine);
                // Only the turn order deck is shuffled after the refill.
                if(location == TurnOrderDeck)
                {
                    GameAction shuffle = ShuffleCards(source, location);
                    coroutine = DoAction(shuffle);
                    ExhaustCoroutine(coroutine);
                    yield return StartCoroutine(coroutine);
                }
                if (revealsRemaining.HasValue)
                {
                    cardsToReveal = location.GetTopCards(revealsRemaining.Value);
                }
                else
                {
                    cardsToReveal = location.CardControllers;
                }
                // The second reveal is recorded like the first. If the refill brought nothing, the
                // follow-up is null and DoAction skips it.
                GameAction followUp = RevealCards(source, cardsToReveal, hasFollowUpAction, false);
                if (followUp != null && followUp is RevealCardsAction)
                {
                    storedResults?.Add(followUp as RevealCardsAction);
                }
                IEnumerator followCo = DoAction(followUp);
                ExhaustCoroutine(followCo);
                yield return StartCoroutine(followCo);
            }
            if (shouldAssessCardKnowledge)
            {
                List<LocationController> fromLocations = new List<LocationController>();
                fromLocations.Add(location);
                // Assessed with a null action, so every card in the reveal area is marked known
                // and the deck rule runs on this location.
                AssessCardKnowledge(null, source, fromLocations);
            }
        }

        public IEnumerator RevealTopCardsOfEachLocation(BaseController source, List<LocationController> locations, List<RevealCardsAction> storedResults, int? numberOfCards = 1, bool hasFollowUpAction = false)
        {
            foreach (var l in locations)
            {
                // Each location reveals without assessing knowledge; it is assessed once at the
                // end over all of them.
                IEnumerator coroutine = RevealTopCardsOfLocation(source, l, numberOfCards, storedResults, hasFollowUpAction, false);
                ExhaustCoroutine(coroutine);
                yield return StartCoroutine(coroutine);
            }
            AssessCardKnowledge(null, source, locations);
        }
        public IEnumerator ActivateGainCards(BaseController source, Func<PlayerCardController, bool> supplyCriteria, MageController mageGainingCard, int numberOfCardsToGain = 1, LocationController destination = null, List<SupplyPileActivation> storedResults = null, bool ignoreCost = false, bool isOptional = false, bool isExclusive = false, List<LocationController> additionalDestinationChoices = null, bool fromRealSupplyPilesOnly = true)
        {
            // One activation per supply pile whose top card meets the criteria. They run as one
            // exclusive group that allows numberOfCardsToGain uses.
            IEnumerable<LocationController> piles = GetSupplyPiles(sp => sp.TopCard != null && supplyCriteria(sp.TopCard.ToPlayerCard()), fromRealSupplyPilesOnly);
            List<SupplyPileActivation> activations = CreateSupplyPileActivations(source, mageGainingCard, piles, ignoreCost, destination, isOptional, isExclusive, additionalDestinationChoices).ToList();
            storedResults?.AddRange(activations);
            IEnumerator coroutine = ActivateExclusive(source, activations, numberOfCardsToGain);
            ExhaustCoroutine(coroutine);
            yield return StartCoroutine(coroutine);
        }
        public GameAction NemesisUniqueAction(BaseController source, int? numberForAction = null)
        {
            return new NemesisUniqueAction(this, source, numberForAction);
        }
        public GameAction ReduceDurability(BaseController source, PlayerCardController cardToReduce, int reductionAmount)
        {
            return new ReduceDurabilityAction(this, source, cardToReduce, reductionAmount);
        }
        public GameAction IncreaseSpellDamage(BaseController source, SpellPlayerCardController spellToIncrease, int increaseAmount)
        {
            return new IncreaseSpellDamageAction(this, source, spellToIncrease, increaseAmount);
        }
        #endregion Activations
        #region State Transitions
        /// <summary>
        /// The flag is set even when the state has no RunState, so IsReadyToEnterNextState can
        /// pass.
        /// </summary>
        public IEnumerator RunCurrentState(bool continuingGame)
        {
            if (StateController != null)
            {
                if (StateController.UsesRunState)
                {
                    IEnumerator coroutine = StateController.RunState(continuingGame);
                    ExhaustCoroutine(coroutine);
                    yield return StartCoroutine(coroutine);
                }
                _didRunCurrentState = true;
            }
        }
        /// <summary>
        /// Does nothing until StartGame has set HasGameStarted. The next state is chosen before the
        /// change, and the run flag is cleared before the change action so the new state is not
        /// treated as already run.
        /// </summary>
        public IEnumerator EnterNextState()
        {
            if (HasGameStarted)
            {
                if (Activations.Any(a => !a.IsPersistent))
                {
                    Log.Warning($"EnterNextState() was called while there were still Activations on-screen: {string.Join(",", Activations.ToCommaList())}");
                }
                StateController nextState = GetNextStateController();
                _didRunCurrentState = false;
                GameAction action = ChangeState(null, nextState);
                IEnumerator coroutine = DoAction(action);
                ExhaustCoroutine(coroutine);
                yield return StartCoroutine(coroutine);
                coroutine = RunCurrentState(false);
                ExhaustCoroutine(coroutine);
                yield return StartCoroutine(coroutine);
            }
        }

        public StateType? GetNextStateType()
        {
            // allowNull is true so that no error is logged when the current state has no
            // successor.
            StateController next = GetNextStateController(true);
            if (next != null)
            {
                return next.StateType;
            }
            return null;
        }

        public State SetNextState(State state)
        {
            // GetNextStateController reads this override before the current state's own choice.
            Game.SetOverrideNextState(state);
            return state;
        }

        /// <summary>
        /// Priority order: an override from SetNextState, then game setup when there is no current
        /// state, then the current state's own successor. A null successor logs an error unless
        /// allowNull is set.
        /// </summary>
        public StateController GetNextStateController(bool allowNull = false)
        {
            StateController nextState = null;
            if (Game.OverrideNextState != null)
            {
                nextState = FindStateController(Game.OverrideNextState);
            }
            else if (StateController == null)
            {
                nextState = GameSetupStateController;
            }
            else
            {
                nextState = StateController.GetNextStateController();
                if(nextState == null && !allowNull)
                {
                    Log.Error($"Next state is null! Current: {StateController.State}");
                }
            }
            return nextState;
        }
        #endregion State Transitions

        #region Activation-Phase Methods
        /// <summary>
        /// Non-exclusive: each activation starts as not waiting, then the activation subscribers
        /// are told. Nothing happens while actions and activations are blocked.
        /// </summary>
        public void Activate(BaseController source, IEnumerable<Activation> activations)
        {
            if (CanDoActionsAndActivations)
            {
                foreach (var activation in activations)
                {
                    StartActivation(activation, false);
                }
                if (OnActivationInvoker != null)
                {
                    foreach (Delegate d in OnActivationInvoker.GetInvocationList())
                    {
                        (d as GameControllerActivationEvent)(activations);
                    }
                }
            }
        }
        /// <summary>
        /// A single non-optional activation resolves at once: a non-selection proceeds immediately,
        /// a selection with one choice takes it, and a selection with no choices is dropped.
        /// Anything else becomes a group. Other non-persistent activations are disabled, the new
        /// ones start waiting, and each exclusive subscriber is awaited.
        /// </summary>
        public IEnumerator ActivateExclusive(BaseController source, IEnumerable<Activation> activations, int? numberOfActivationsToUse = null, bool isOptional = false)
        {
            if (CanDoActionsAndActivations)
            {
                bool didActivation = false;
                List<Activation> activationList = activations.ToList();
                Activation first = activationList.FirstOrDefault();
                // With an empty list first is null, but Count() == 1 fails first, so
                // first.IsOptional is not read.
                if (activationList.Count() == 1 && !first.IsOptional)
                {
                    if (!(first is ISelectionActivation))
                    {
                        first.EvaluateIsEnabled();
                        // Resolved without a prompt, so no use-activation journal entry is
                        // recorded for it.
                        first.ShouldRecordUseActivationJournalEntry = false;
                        IEnumerator coroutine = first.Proceed();
                        ExhaustCoroutine(coroutine);
                        yield return StartCoroutine(coroutine);
                        didActivation = true;
                    }
                    else
                    {
                        if ((first as ISelectionActivation).NumberOfChoices <= 1)
                        {
                            ISelectionActivation selection = first as ISelectionActivation;
                            if (selection.NumberOfChoices == 1)
                            {
                                // Index 0 is the only choice, picked on the player's behalf.
                                selection.GiveInfo(0);
                                first.EvaluateIsEnabled();
                                first.ShouldRecordUseActivationJournalEntry = false;
                                IEnumerator coroutine = first.Proceed();
                                ExhaustCoroutine(coroutine);
                                yield return StartCoroutine(coroutine);
                                didActivation = true;
                            }
                            else
                            {
                                // No choices at all: counted as handled, so no empty group is
                                // shown.
                                didActivation = true;
                            }
                        }
                    }
                }
                if (!didActivation && activationList.Any())
                {
                    ActivationGroup group = new ActivationGroup(this, source, numberOfActivationsToUse);
                    foreach (var activation in activationList)
                    {
                        group.AddActivationToGroup(activation);
                    }
                    // Disabling runs before the new activations are added, so only the older ones
                    // are disabled. ignoreUnsafeMode makes this happen even in unsafe mode.
                    DisableActivations(group, a => !a.IsPersistent, true);
                    foreach (var activation in activationList)
                    {
                        StartActivation(activation, true);
                    }
                    if (OnExclusiveActivationInvoker != null)
                    {
                        foreach (Delegate d in OnExclusiveActivationInvoker.GetInvocationList())
                        {
                            IEnumerator coroutine = (d as GameControllerExclusiveActivationEvent)(activationList, group);
                            ExhaustCoroutine(coroutine);
                            yield return StartCoroutine(coroutine);
                        }
                    }
                }

            }
        }
        protected void ActivateSupplyPiles(BaseController source, IEnumerable<LocationController> supplyPiles, List<SupplyPileActivation> storedResults = null)
        {
            foreach (LocationController sp in supplyPiles)
            {
                ActivateSupplyPile(source, sp, storedResults);
            }
        }
        /// <summary>
        /// A non-negative count gains charges among mages that can gain them. A negative count
        /// loses charges among mages with at least one charge. The signed count is passed as the
        /// amount both to the prompt and to AdjustCharges.
        /// </summary>
        public IEnumerator SelectMageToAdjustCharges(BaseController source, IEnumerable<MageController> choices, int numberOfCharges, IEnumerable<MageController> decisionMakers = null)
        {
            List<SelectTurnTakerActivation> storedResults = new List<SelectTurnTakerActivation>();

            bool isLosing;
            SelectTurnTakerReason reason;
            IEnumerable<MageController> viableChoices;
            if (numberOfCharges >= 0)
            {
                reason = SelectTurnTakerReason.GainCharges;
                viableChoices = choices.Where(mc => mc.CanGainCharges);
                isLosing = false;
            }
            else
            {
                reason = SelectTurnTakerReason.LoseCharges;
                viableChoices = choices.Where(mc => mc.Charges > 0);
                isLosing = true;

            }
            IEnumerator coroutine = ActivateSelectTurnTaker(source, storedResults, viableChoices, reason, decisionMakers, amount: numberOfCharges);
            ExhaustCoroutine(coroutine);
            yield return StartCoroutine(coroutine);

            if (DidSelectTurnTaker(storedResults))
            {
                MageController mageChosen = GetSelectedTurnTaker(storedResults).ToMage();
                GameAction adjust = AdjustCharges(source, mageChosen, numberOfCharges, isLosing);
                coroutine = DoAction(adjust);
                ExhaustCoroutine(coroutine);
                yield return StartCoroutine(coroutine);
            }
        }
        public IEnumerator SelectMageToGainLife(BaseController source, int lifeToGain, IEnumerable<MageController> decisionMakers = null)
        {
            List<SelectTurnTakerActivation> storedResults = new List<SelectTurnTakerActivation>();
            // Only mages that can gain life are offered.
            IEnumerator coroutine = ActivateSelectTurnTaker(source, storedResults, MageControllers.Where(m => m.CanGainLife), SelectTurnTakerReason.GainLife, decisionMakers, amount: lifeToGain);
            ExhaustCoroutine(coroutine);
            yield return StartCoroutine(coroutine);
            if (DidSelectTurnTaker(storedResults))
            {
                TurnTakerController chosenMage = GetSelectedTurnTaker(storedResults);
                GameAction adjustLife = GainLife(source, chosenMage, lifeToGain);
                coroutine = DoAction(adjustLife);
                ExhaustCoroutine(coroutine);
                yield return StartCoroutine(coroutine);
            }
        }
        /// <summary>
        /// Index-based, so callers that loop over several selections read the i-th one.
        /// </summary>
        public TurnTakerController GetSelectedTurnTaker(IEnumerable<SelectTurnTakerActivation> storedResults, int index = 0)
        {
            if (DidSelectTurnTaker(storedResults, index))
            {
                return storedResults.ElementAt(index).SelectedTurnTaker;
            }
            return null;
        }
        public bool DidSelectTurnTaker(IEnumerable<SelectTurnTakerActivation> storedResults, int index = 0)
        {
            return storedResults.Count() > index && storedResults.ElementAt(index).SelectedTurnTaker != null;
        }
        private bool ShouldActivateDeactivateViaEvent(BaseController source, IEnumerable<Activation> activations)
        {
            // True for a source that is a card or turn-taker controller, or for a single exclusive
            // activation.
            return ((source != null && (source.IsCardController || source.IsTurnTakerController)) || (activations != null && activations.Count() == 1 && activations.First().IsExclusive));
        }
        public void StartActivation(Activation activation, bool isWaiting)
        {
            // The enabled state is evaluated before the activation joins the list.
            activation.EvaluateIsEnabled();
            activation.SetIsWaiting(isWaiting);
            _activations.Add(activation);
        }
        public void EnableActivations(object source, Func<Activation, bool> criteria)
        {
            if (criteria == null)
            {
                criteria = delegate (Activation a)
                {
                    return true;
                };
            }
            // A null criteria enables every live activation.
            IEnumerable<Activation> validActivations = Activations.Where(criteria);
            SetActivationsEnabled(source, validActivations, true, false);
        }
        public void DisableActivations(object source, Func<Activation, bool> criteria = null, bool ignoreUnsafeMode = false)
        {
            if (criteria == null)
            {
                criteria = delegate (Activation a)
                {
                    return true;
                };
            }
            IEnumerable<Activation> validActivations = Activations.Where(a => criteria(a));
            DisableActivations(source, validActivations, ignoreUnsafeMode);
        }
        public void DisableActivations(object source, IEnumerable<Activation> activations, bool ignoreUnsafeMode = false)
        {
            // In ActivationUnsafeMode nothing is disabled unless ignoreUnsafeMode is true.
            if (!ActivationUnsafeMode || ignoreUnsafeMode)
            {
                SetActivationsEnabled(source, activations, false, false);
            }
        }
        public void Deactivate(BaseController source, Func<Activation, bool> criteria)
        {
            if (criteria == null)
            {
                criteria = delegate (Activation a)
                {
                    return true;
                };
            }
            Deactivate(source, _activations.Where(criteria));
        }
        public void Deactivate(BaseController source, IEnumerable<Activation> activations)
        {
            // Only activations still in the list are handled, and ToList takes a snapshot. All of
            // them are removed first, then each gets OnBaseDeactivation, then subscribers are
            // told, then groups are told, so every callback sees the list without any of them.
            activations = activations.Where(a => _activations.Contains(a)).ToList();
            if (activations.Any())
            {
                foreach (var activation in activations)
                {
                    StartDeactivation(activation);
                }
                foreach (var a in activations)
                {
                    a.OnBaseDeactivation();
                }
                if (OnDeactivationInvoker != null)
                {
                    foreach (Delegate d in OnDeactivationInvoker.GetInvocationList())
                    {
                        (d as GameControllerDeactivationEvent)(activations);
                    }
                }
                foreach (var a in activations)
                {
                    if (a.ActivationGroup != null)
                    {
                        a.ActivationGroup.OnDeactivation(a);
                    }
                }
            }
        }
        public void StartDeactivation(Activation activation)
        {
            _activations.Remove(activation);
        }
        /// <summary>
        /// Only activations whose state actually changed to the requested value are reported. With
        /// no source (a re-check of each activation's own rule) no lasting mark is left.
        /// </summary>
        public void SetActivationsEnabled(object source, IEnumerable<Activation> activations, bool setEnabled, bool isSilent)
        {
            List<Activation> enabledChangedActivations = new List<Activation>();
            if (activations.Any())
            {
                foreach (var activation in activations)
                {
                    bool oldValue = activation.IsEnabled;
                    // A null source means the activation is its own source.
                    activation.SetEnabled(source ?? activation, setEnabled, isSilent);
                    // IsEnabled is read again after SetEnabled, so an activation that stayed as it
                    // was is not reported.
                    if (oldValue != setEnabled && oldValue != activation.IsEnabled)
                    {
                        enabledChangedActivations.Add(activation);
                    }
                }
            }
            if (OnActivationsEnabledChangedInvoker != null && enabledChangedActivations.Any())
            {
                foreach (Delegate d in OnActivationsEnabledChangedInvoker.GetInvocationList())
                {
                    (d as GameControllerActivationsEnabledChangedEvent)(enabledChangedActivations);
                }
            }
        }
        public Activation FindActivation(Func<Activation, bool> activationCriteria)
        {
            return Activations.Where(activationCriteria).FirstOrDefault();
        }
        public T FindActivation<T>(Func<T, bool> criteria = null) where T : Activation
        {
            return FindActivations(criteria).FirstOrDefault();
        }
        public bool HasActivations(BaseController source)
        {
            // Matches anywhere in an activation's source chain through GetSourcesRecursive, not
            // only its direct source.
            return Activations.Any(a => a.GetSourcesRecursive().Contains(source));
        }
        public IEnumerable<Activation> FindActivations(Func<Activation, bool> criteria = null)
        {
            if (criteria == null)
            {
                criteria = delegate (Activation a)
                {
                    return true;
                };
            }
            return Activations.Where(a => criteria(a));
        }
        public IEnumerable<T> FindActivations<T>(Func<T, bool> criteria = null) where T : Activation
        {
            if (criteria == null)
            {
                criteria = a => true;
            }
            // Exact type match through GetType() == typeof(T), so subclasses of T are not
            // returned.
            return Activations.Where(a => a.GetType() == typeof(T) && criteria(a as T)).Cast<T>();
        }
        public void ActivateContinue(BaseController source, bool evenIfExists, ContinueReason continueReason, List<ContinueActivation> storedResults = null, IEnumerable<MageController> decisionMakers = null)
        {
            // By default no second continue prompt is added while any ContinueActivation exists;
            // evenIfExists adds one anyway.
            if (evenIfExists || !IsActivated<ContinueActivation>())
            {
                ContinueActivation continueActivation = new ContinueActivation(this, source, decisionMakers, continueReason);
                storedResults?.Add(continueActivation);
                Activate(source, continueActivation.ToEnumerable());
            }
        }

        public IEnumerator ActivatePlayCards(BaseController source, IEnumerable<PlayerCardController> playerCardControllers, bool wait, List<PlayCardActivation> storedResults = null, int numberOfTimesToPlayCard = 1, bool isOptional = true, Func<CardController, IEnumerator> cardPlayResponse = null)
        {
            if (storedResults == null)
            {
                storedResults = new List<PlayCardActivation>();
            }
            storedResults.AddRange(CreatePlayCardActivations(source, playerCardControllers, numberOfTimesToPlayCard, isOptional, cardPlayResponse));
            // With wait true the activations run exclusively and are awaited; with false they just
            // start alongside the current ones.
            if (wait)
            {
                IEnumerator coroutine = ActivateExclusive(source, storedResults);
                ExhaustCoroutine(coroutine);
                yield return StartCoroutine(coroutine);
            }
            else
            {
                Activate(source, storedResults);
            }
        }
        public IEnumerator ActivatePlayCard(BaseController source, PlayerCardController playerCardController, bool wait, List<PlayCardActivation> storedResults = null)
        {
            IEnumerator coroutine = ActivatePlayCards(source, playerCardController.ToEnumerable(), wait, storedResults);
            ExhaustCoroutine(coroutine);
            yield return StartCoroutine(coroutine);
        }
        public void ActivatePrepSpells(BaseController source, IEnumerable<SpellPlayerCardController> spellCardControllers, List<PrepSpellActivation> storedResults = null)
        {
            if (storedResults == null)
            {
                storedResults = new List<PrepSpellActivation>();
            }
            storedResults.AddRange(CreatePrepSpellActivations(source, spellCardControllers));
            Activate(source, storedResults);
        }

        public void ActivatePrepSpell(BaseController source, SpellPlayerCardController spellCardController, List<PrepSpellActivation> storedResults = null)
        {
            ActivatePrepSpells(source, new SpellPlayerCardController[] { spellCardController }, storedResults);
        }
        public void ActivateBreaches(BaseController source, IEnumerable<BreachController> breachControllers, List<BreachActivation> storedResults = null)
        {
            foreach (var breach in breachControllers)
            {
                ActivateBreach(source, breach, storedResults);
            }
        }
        public void ActivateBreach(BaseController source, BreachController breachController, List<BreachActivation> storedResults = null)
        {
            // The breach's owning mage is the only decision maker.
            BreachActivation activation = new BreachActivation(this, source, new MageController[] { breachController.OwnerMageController }, breachController);
            storedResults?.Add(activation);
            Activate(source, activation.ToEnumerable());
        }

        public void ActivateGainCharge(BaseController source, MageController mageToGainCharges, List<GainChargeActivation> storedResults = null, bool requireAether = true)
        {
            GainChargeActivation gainCharges = new GainChargeActivation(this, source, new MageController[] { mageToGainCharges }, mageToGainCharges, requireAether);
            storedResults?.Add(gainCharges);
            Activate(source, gainCharges.ToEnumerable());
        }

        public IEnumerator ActivateSpendCharges(BaseController source, MageController mageToSpendCharges, int numberOfCharges, bool wait, List<SpendChargesActivation> storedResults = null, bool isOptional = false)
        {
            // When waiting, numberOfCharges also sets the group's number of uses. An optional
            // spend adds a continue prompt so the mage can stop early.
            SpendChargesActivation spendCharges = new SpendChargesActivation(this, source, new MageController[] { mageToSpendCharges }, mageToSpendCharges, numberOfCharges);
            storedResults?.Add(spendCharges);
            List<Activation> activations = new List<Activation>();
            activations.Add(spendCharges);
            if (isOptional)
            {
                activations.Add(CreateContinueActivation(source, mageToSpendCharges, ContinueReason.FinishedSpendingCharges));
            }
            if (wait)
            {
                IEnumerator coroutine = ActivateExclusive(source, activations, numberOfCharges, isOptional);
                ExhaustCoroutine(coroutine);
                yield return StartCoroutine(coroutine);
            }
            else
            {
                Activate(source, activations);
            }
        }
        public void ActivateSupplyPile(BaseController source, LocationController supplyPile, List<SupplyPileActivation> storedResults = null)
        {
            // Offers the pile to the mage whose turn it is. MageController is null on a nemesis
            // turn.
            SupplyPileActivation activation = new SupplyPileActivation(this, source, new MageController[] { MageController }, supplyPile, MageController);
            storedResults?.Add(activation);
            Activate(source, activation.ToEnumerable());
        }
        public IEnumerator ActivateAbility(BaseController source, MageController mageToUseAbility, bool wait, List<AbilityActivation> storedResults = null)
        {
            AbilityActivation ability = CreateAbilityActivation(source, mageToUseAbility);
            storedResults?.Add(ability);
            List<Activation> activations = new List<Activation>();
            activations.Add(ability);
            // The continue prompt is added when the source is a card or turn taker, or when the
            // lone ability activation is exclusive.
            if (ShouldActivateDeactivateViaEvent(source, ability.ToEnumerable()))
            {
                activations.Add(CreateContinueActivation(source, mageToUseAbility, ContinueReason.FinishedUsingAbilities));
            }
            if (wait)
            {
                IEnumerator coroutine = ActivateExclusive(source, activations);
                ExhaustCoroutine(coroutine);
                yield return StartCoroutine(coroutine);
            }
            else
            {
                Activate(source, activations);
            }
        }
        public void ActivateStateAbilities(BaseController source)
        {
            // Offers abilities to mages that should act in this state, when they are fully charged
            // or during their own main phase.
            foreach (MageController mc in FindMageControllers(mc => mc.ShouldActivateAbilityDuringState(StateController)))
            {
                if (mc.AbilityRequiredCharges == mc.Charges || (StateController.IsMain && StateController.OwnerTurnTakerController == mc))
                {
                    // With wait false, ActivateAbility reaches Activate before any yield, so a
                    // single MoveNext runs its whole body.
                    ActivateAbility(source, mc, false).MoveNext();
                }
            }
        }
        public IEnumerator ActivateSelectTarget(BaseController source, List<SelectTargetActivation> storedResults, IDamageSource damageSource, int damageAmount, Func<DamageTargetController, bool> targetCriteria, SelectTargetReason reason, IEnumerable<MageController> decisionMakers = null, bool isOptional = false)
        {
            if (targetCriteria == null)
            {
                targetCriteria = t => true;
            }
            // Controllers that are not targettable are never offered.
            IEnumerable<DamageTargetController> choices = FindDamageTargetControllers(t => t.IsTargettable && targetCriteria(t));
            List<DamageTargetController> forcedTargets = null;
            // A controller that forces a target makes it the only required choice.
            DamageTargetController overrideTarget = GetOverrideTarget(damageSource, reason);
            if (overrideTarget != null)
            {
                forcedTargets = new List<DamageTargetController>();
                forcedTargets.Add(overrideTarget);
            }

            SelectTargetActivation activation = new SelectTargetActivation(this, source, decisionMakers, damageSource, damageAmount, choices, reason, isOptional, forcedTargets);
            storedResults?.Add(activation);
            IEnumerator coroutine = ActivateExclusive(source, activation.ToEnumerable());
            ExhaustCoroutine(coroutine);
            yield return StartCoroutine(coroutine);
        }
        /// <summary>
        /// Builds one discard prompt per card. If ShouldAutoHandleCards allows it, with both the
        /// fewer and more flags set, the cards are discarded directly, up to numberOfCards of them,
        /// and the prompts are returned but never started. Otherwise the prompts are shown, with a
        /// continue prompt added when the discard is optional.
        /// </summary>
        public IEnumerator ActivateDiscardCards(BaseController source, IEnumerable<CardController> cardsToDiscard, List<DiscardPlayerCardActivation> storedResults = null, bool wait = true, bool isOptional = true, int? numberOfCards = null, bool discardAllCardsIfSimilar = true)
        {
            if (storedResults == null)
            {
                storedResults = new List<DiscardPlayerCardActivation>();
            }
            IEnumerable<MageController> decisionMakers = cardsToDiscard.Where(c => c.OwnerTurnTakerController is MageController).Select(c => c.OwnerTurnTakerController as MageController).Distinct();
            List<Activation> allActivations = new List<Activation>();
            if (cardsToDiscard.Any())
            {

                foreach (CardController c in cardsToDiscard)
                {
                    DiscardPlayerCardActivation activation = new DiscardPlayerCardActivation(this, source, decisionMakers, c, isOptional);
                    storedResults.Add(activation);
                }


                if (ShouldAutoHandleCards(cardsToDiscard, null, isOptional, numberOfCards, true, true, true))
                {
                    List<CardController> cardsToActuallyDiscard = new List<CardController>();
                    if (numberOfCards != null)
                    {
                        // Example: 2 cards with numberOfCards 3 and not optional are fewer than
                        // needed, so Take(3) discards both.
                        cardsToActuallyDiscard.AddRange(cardsToDiscard.Take(numberOfCards.Value));
                    }
                    else
                    {
                        cardsToActuallyDiscard.AddRange(cardsToDiscard);
                    }
                    IEnumerator discardCoroutine = DiscardCards(source, cardsToActuallyDiscard, MoveCardReason.DiscardPlayerCard, isOptional: isOptional);
                    ExhaustCoroutine(discardCoroutine);
                    yield return StartCoroutine(discardCoroutine);
                }
                else
                {

                    if (isOptional)
                    {
                        ContinueActivation continueActivation = new ContinueActivation(this, source, decisionMakers, ContinueReason.FinishedDiscardingPlayerCards);
                        allActivations.Add(continueActivation);
                    }
                    allActivations.AddRange(storedResults);
                    if (wait)
                    {
                        IEnumerator coroutine = ActivateExclusive(source, allActivations, numberOfCards, isOptional);
                        ExhaustCoroutine(coroutine);
                        yield return StartCoroutine(coroutine);
                    }
                    else
                    {
                        Activate(source, allActivations);
                    }
                }
            }
        }
        public IEnumerator ActivateDestroyCards(BaseController source, IEnumerable<CardController> cardsToDestroy, IEnumerable<MageController> decisionMakers, List<DestroyCardActivation> storedResults = null, bool wait = true, bool isOptional = true, int? numberOfCards = null)
        {
            if (storedResults == null)
            {
                storedResults = new List<DestroyCardActivation>();
            }
            storedResults.AddRange(CreateDestroyCardActivations(source, decisionMakers, cardsToDestroy, isOptional));
            List<Activation> allActivations = new List<Activation>();
            allActivations.AddRange(storedResults);
            // Same shape as ActivateDiscardCards, but only the fewer flag is set. When
            // auto-handled, each created activation runs its own DoActivation directly instead of
            // being shown.
            if(ShouldAutoHandleCards(cardsToDestroy, null, isOptional, numberOfCards, true, true))
            {
                foreach(Activation activation in allActivations)
                {
                    IEnumerator coroutine = activation.DoActivation();
                    ExhaustCoroutine(coroutine);
                    yield return StartCoroutine(coroutine);
                }
            }
            else
            {
                if (isOptional)
                {
                    ContinueActivation continueActivation = new ContinueActivation(this, source, decisionMakers, ContinueReason.FinishedDestroyingCards);
                    allActivations.Add(continueActivation);
                }
                if (wait)
                {
                    IEnumerator coroutine = ActivateExclusive(source, allActivations, numberOfCards, isOptional);
                    ExhaustCoroutine(coroutine);
                    yield return StartCoroutine(coroutine);
                }
                else
                {
                    Activate(source, allActivations);
                }
            }
        }
        public IEnumerator ActivateDiscardCardsFromHand(BaseController source, MageController mageToDiscardCards, int numberOfCardsToDiscard, List<DiscardPlayerCardActivation> storedResults = null, bool isOptional = true)
        {
            IEnumerable<CardController> cardsToDiscard = mageToDiscardCards.Hand.CardControllers;
            IEnumerator coroutine = ActivateDiscardCards(source, cardsToDiscard, storedResults, numberOfCards: numberOfCardsToDiscard, isOptional: isOptional);
            ExhaustCoroutine(coroutine);
            yield return StartCoroutine(coroutine);
        }
        public IEnumerator ActivateCastSpell(BaseController source, MageController mageCastingSpell, SpellPlayerCardController spellToCast, bool wait, List<CastSpellActivation> storedResults = null, int numberOfTimesToCastSpell = 1, bool isExclusive = false, ActivationGroup activationGroup = null, bool shouldDiscard = true, Func<SpellPlayerCardController, IEnumerator> castSpellResponse = null)
        {
            IEnumerator coroutine = ActivateCastSpells(source, mageCastingSpell, spellToCast.ToEnumerable(), wait, storedResults, numberOfTimesToCastSpell, false, null, shouldDiscard, castSpellResponse);
            ExhaustCoroutine(coroutine);
            yield return StartCoroutine(coroutine);
        }
        public IEnumerator ActivateCastSpells(BaseController source, MageController mageCastingSpells, IEnumerable<SpellPlayerCardController> spellsToCast, bool wait, List<CastSpellActivation> storedResults = null, int numberOfTimesToCastSpell = 1, bool isOptional = false, int? numberOfActivationsToUse = null, bool shouldDiscard = true, Func<SpellPlayerCardController, IEnumerator> castSpellResponse = null)
        {
            if (storedResults == null)
            {
                storedResults = new List<CastSpellActivation>();
            }
            List<Activation> allActivations = new List<Activation>();
            // Every created activation joins one list. An optional cast adds a continue prompt so
            // the mage can stop.
            storedResults.AddRange(CreateCastSpellActivations(source, mageCastingSpells, spellsToCast, numberOfTimesToCastSpell, false, null, shouldDiscard, castSpellResponse));
            allActivations.AddRange(storedResults);
            if (isOptional)
            {
                allActivations.Add(CreateContinueActivation(source, mageCastingSpells, ContinueReason.FinishedCastingSpells));
            }
            if (wait)
            {
                IEnumerator coroutine = ActivateExclusive(source, allActivations, numberOfActivationsToUse);
                ExhaustCoroutine(coroutine);
                yield return StartCoroutine(coroutine);
            }
            else
            {
                Activate(source, allActivations);
            }
        }

        public void ActivateWhilePrepped(BaseController source, SpellPlayerCardController preppedSpell, List<WhilePreppedActivation> storedResults = null)
        {
            WhilePreppedActivation activation = new WhilePreppedActivation(this, source, new MageController[] { preppedSpell.OwnerMageController }, preppedSpell);
            storedResults?.Add(activation);
            Activate(source, activation.ToEnumerable());
        }

        public IEnumerator SelectPlayerCardsAndDoAction(BaseController source, Func<PlayerCardController, bool> cardCriteria, Func<CardController, IEnumerator> actionWithCard, SelectCardReason selectCardReason, List<SelectCardActivation> storedResultsSelection = null, int numberOfCards = 1, IEnumerable<MageController> decisionMakers = null, bool isOptional = false)
        {
            if (storedResultsSelection == null)
            {
                storedResultsSelection = new List<SelectCardActivation>();
            }
            // Gathers matching player cards across all mages, then hands them to
            // SelectCardsAndDoAction.
            List<CardController> viableCards = MageControllers.SelectMany(mc => mc.PlayerCardControllers.Where(pcc => cardCriteria(pcc))).Cast<CardController>().ToList();
            IEnumerator coroutine = SelectCardsAndDoAction(source, viableCards, actionWithCard, selectCardReason, storedResultsSelection, numberOfCards, decisionMakers, isOptional);
            ExhaustCoroutine(coroutine);
            yield return StartCoroutine(coroutine);
        }
        /// <summary>
        /// Repeats select-then-act numberOfCards times, reading the i-th stored selection. A chosen
        /// card is removed from the caller's list so it cannot be chosen again. An empty pick ends
        /// the loop when the choice is optional; otherwise another prompt follows.
        /// </summary>
        public IEnumerator SelectCardsAndDoAction(BaseController source, List<CardController> cardChoices, Func<CardController, IEnumerator> actionWithCard, SelectCardReason selectCardReason, List<SelectCardActivation> storedResultsSelection = null, int numberOfCards = 1, IEnumerable<MageController> decisionMakers = null, bool isOptional = false)
        {
            if (storedResultsSelection == null)
            {
                storedResultsSelection = new List<SelectCardActivation>();
            }

            for (int i = 0; i < numberOfCards; i++)
            {
                if (cardChoices.Any())
                {
                    IEnumerator coroutine = ActivateSelectCard(source, storedResultsSelection, cardChoices, selectCardReason, decisionMakers, isOptional);
                    ExhaustCoroutine(coroutine);
                    yield return StartCoroutine(coroutine);
                    CardController selected = GetSelectedCard(storedResultsSelection, i);
                    if (selected != null)
                    {
                        coroutine = actionWithCard(selected);
                        ExhaustCoroutine(coroutine);
                        yield return StartCoroutine(coroutine);
                        cardChoices.Remove(selected);
                    }
                    else if (isOptional)
                    {
                        break;
                    }
                }
                else
                {
                    Log.Warning("Attempted action without providing any viable choices.");
                    break;
                }
            }
        }
        public IEnumerator SelectAndDiscardCardsFromHand(BaseController source, MageController mageToDiscard, List<SelectCardActivation> storedResultsSelection = null, int numberOfCards = 1, IEnumerable<MageController> decisionMakers = null, bool isOptional = false, Func<CardController, bool> additionalCriteria = null, List<DiscardCardAction> storedResultsAction = null)
        {
            IEnumerator coroutine = SelectAndDiscardCards(source, cc => mageToDiscard.Hand.CardControllers.Contains(cc) && (additionalCriteria == null || additionalCriteria(cc)), storedResultsSelection, numberOfCards, decisionMakers, isOptional, storedResultsAction);
            ExhaustCoroutine(coroutine);
            yield return StartCoroutine(coroutine);
        }
        public IEnumerator SelectAndDiscardCards(BaseController source, Func<CardController, bool> cardCriteria, List<SelectCardActivation> storedResultsSelection = null, int numberOfCards = 1, IEnumerable<MageController> decisionMakers = null, bool isOptional = false, List<DiscardCardAction> storedResultsAction = null)
        {
            if (storedResultsSelection == null)
            {
                storedResultsSelection = new List<SelectCardActivation>();
            }
            // viableCards is a deferred query that runs again each round, so cards that stop
            // matching after a discard drop out. Automatic discard is considered only when all
            // viable cards sit in one location, and once it is on it stays on.
            IEnumerable<CardController> viableCards = MageControllers.SelectMany(mc => mc.CardControllers.Where(cc => cardCriteria(cc)));
            bool autoDiscard = false;
            for(int i = 0; i < numberOfCards; i++)
            {
                if (!viableCards.Any())
                {
                    break;
                }
                if(viableCards.Select(c => c.OwnerLocationController).Distinct().Count() == 1)
                {
                    if(ShouldAutoHandleCards(viableCards, null, isOptional, numberOfCards, true, true, true))
                    {
                        autoDiscard = true;
                    }
                }
               
                CardController chosenCard = null;
                IEnumerator coroutine;
                if (!autoDiscard)
                {
                    coroutine = ActivateSelectCard(source, storedResultsSelection, viableCards, SelectCardReason.DiscardCard, decisionMakers, isOptional);
                    ExhaustCoroutine(coroutine);
                    yield return StartCoroutine(coroutine);
                    chosenCard = GetSelectedCard(storedResultsSelection, i);
                }
                else
                {
                    // Automatic mode takes the first card in query order.
                    chosenCard = viableCards.First();
                }
                if (chosenCard == null)
                {
                    break;
                }
                coroutine = DiscardCard(source, chosenCard, storedResultsAction, isOptional);
                ExhaustCoroutine(coroutine);
                yield return StartCoroutine(coroutine);
            }
        }
        public CardController GetSelectedCard(IEnumerable<SelectCardActivation> storedResults, int index = 0)
        {
            if (DidSelectCard(storedResults, index))
            {
                return storedResults.ElementAt(index).SelectedCard;
            }
            return null;
        }
        public bool DidSelectCard(IEnumerable<SelectCardActivation> storedResults, int index = 0)
        {
            return storedResults.Count() > index && storedResults.ElementAt(index).SelectedCard != null;
        }
        public IEnumerator SelectAndDestroyCardsFromHand(BaseController source, MageController mageToDestroyCards, List<DestroyCardActivation> storedResults = null, int numberOfCards = 1, IEnumerable<MageController> decisionMakers = null, bool isOptional = false)
        {
            // The mage whose hand it is decides.
            IEnumerator coroutine = SelectAndDestroyCards(source, mageToDestroyCards.ToEnumerable(), mageToDestroyCards.Hand.CardControllers, storedResults, numberOfCards, isOptional);
            ExhaustCoroutine(coroutine);
            yield return StartCoroutine(coroutine);
        }

        public IEnumerator SelectAndDestroyCards(BaseController source, IEnumerable<MageController> decisionMakers, IEnumerable<CardController> destroyableCards, List<DestroyCardActivation> storedResults = null, int numberOfCards = 1, bool isOptional = false)
        {
            if (destroyableCards.Any())
            {
                IEnumerator coroutine = ActivateDestroyCards(source, destroyableCards, decisionMakers, storedResults, numberOfCards: numberOfCards, isOptional: isOptional);
                ExhaustCoroutine(coroutine);
                yield return StartCoroutine(coroutine);
            }
            else
            {
                Log.Warning("Attempted to destroy cards without providing any viable choices.");
            }
        }

        public IEnumerator SelectAndDestroyBreach(BaseController source, MageController mageController, List<SelectBreachActivation> storedResults = null, IEnumerable<MageController> decisionMakers = null)
        {
            if (storedResults == null)
            {
                storedResults = new List<SelectBreachActivation>();
            }
            if (mageController != null)
            {
                IEnumerator coroutine = SelectAndDestroyBreach(source, b => mageController.BreachControllers.Contains(b), storedResults, decisionMakers);
                ExhaustCoroutine(coroutine);
                yield return StartCoroutine(coroutine);
            }
            else
            {
                Log.Warning("Attempted to destroy a breach without providing MageController.");
            }
        }
        public IEnumerator SelectAndDestroyBreach(BaseController source, Func<BreachController, bool> breachCriteria, List<SelectBreachActivation> storedResults = null, IEnumerable<MageController> decisionMakers = null)
        {
            if (storedResults == null)
            {
                storedResults = new List<SelectBreachActivation>();
            }
            // Offers breaches from every mage that meet the criteria and destroys the chosen one.
            // Only the first stored selection is read.
            IEnumerable<BreachController> breachControllers = MageControllers.SelectMany(mc => mc.BreachControllers.Where(bc => breachCriteria(bc)));
            if (breachControllers.Any())
            {
                IEnumerator coroutine = ActivateSelectBreach(source, storedResults, breachControllers, SelectBreachReason.DestroyBreach, decisionMakers);
                ExhaustCoroutine(coroutine);
                yield return StartCoroutine(coroutine);
                BreachController destroyedBreach = GetSelectedBreach(storedResults);
                if (destroyedBreach != null)
                {
                    GameAction destroy = DestroyBreach(source, destroyedBreach);
                    coroutine = DoAction(destroy);
                    ExhaustCoroutine(coroutine);
                    yield return StartCoroutine(coroutine);
                }
            }
            else
            {
                Log.Warning("Attempted to destroy a breach without providing any viable choices.");
            }
        }
        public BreachController GetSelectedBreach(IEnumerable<SelectBreachActivation> storedResults)
        {
            if (DidSelectBreach(storedResults))
            {
                return storedResults.First().SelectedBreach;
            }
            return null;
        }
        public bool DidSelectBreach(IEnumerable<SelectBreachActivation> storedResults)
        {
            return storedResults.Any() && storedResults.First().SelectedBreach != null;
        }
        public IEnumerator SelectAndFocusBreach(BaseController source, Func<BreachController, bool> breachCriteria, List<SelectBreachActivation> storedResults = null, IEnumerable<MageController> decisionMakers = null)
        {
            if (storedResults == null)
            {
                storedResults = new List<SelectBreachActivation>();
            }
            // Only closed breaches that are not destroyed are offered. FocusBreach opens the
            // chosen breach instead when its Rotation is not above 0.
            IEnumerator coroutine = ActivateSelectBreach(source, storedResults, MageControllers.SelectMany(bc => bc.BreachControllers).Where(bc => !bc.IsOpen && !bc.IsDestroyed && breachCriteria(bc)), SelectBreachReason.FocusBreach, decisionMakers);
            ExhaustCoroutine(coroutine);
            yield return StartCoroutine(coroutine);
            if (DidSelectBreach(storedResults))
            {
                BreachController focusedBreach = GetSelectedBreach(storedResults);
                GameAction rotate = FocusBreach(source, focusedBreach);
                coroutine = DoAction(rotate);
                ExhaustCoroutine(coroutine);
                yield return StartCoroutine(coroutine);
            }
        }
        public IEnumerator SelectBreachAndPrepSpell(BaseController source, MageController magePreppingSpell, SpellPlayerCardController spell, Func<BreachController, bool> breachCriteria, List<SelectBreachActivation> storedResults = null, bool ignoreSpellOwnership = false, bool isOptional = false)
        {
            if (storedResults == null)
            {
                storedResults = new List<SelectBreachActivation>();
            }
            // Breaches are filtered through CanSpellBePreppedToBreach, and only the prepping mage
            // decides. The chosen breach is passed alone, with no additional breaches.
            IEnumerator coroutine = ActivateSelectBreach(source, storedResults, MageControllers.SelectMany(bc => bc.BreachControllers).Where(bc => !bc.IsDestroyed && CanSpellBePreppedToBreach(spell, bc, ignoreSpellOwnership) && breachCriteria(bc)), SelectBreachReason.PrepSpell, magePreppingSpell.ToEnumerable(), isOptional);
            ExhaustCoroutine(coroutine);
            yield return StartCoroutine(coroutine);
            if (DidSelectBreach(storedResults))
            {
                BreachController breach = GetSelectedBreach(storedResults);
                GameAction action = PrepSpell(source, magePreppingSpell, spell, breach);
                coroutine = DoAction(action);
                ExhaustCoroutine(coroutine);
                yield return StartCoroutine(coroutine);
            }
        }
        # endregion Activations

        #region Activation Creators
        public IEnumerable<PlayCardActivation> CreatePlayCardActivations(BaseController source, IEnumerable<PlayerCardController> playerCardControllers, int numberOfTimesToPlayCard = 1, bool isOptional = true, Func<CardController, IEnumerator> cardPlayResponse = null)
        {
            // Each activation's decision maker is the card's owning mage.
            return playerCardControllers.Select(c => new PlayCardActivation(this, source, c.OwnerMageController.ToEnumerable(), c, numberOfTimesToPlayCard, isOptional, cardPlayResponse));
        }
        public IEnumerable<PrepSpellActivation> CreatePrepSpellActivations(BaseController source, IEnumerable<SpellPlayerCardController> playerCardControllers)
        {
            return playerCardControllers.Select(c => new PrepSpellActivation(this, source, c.OwnerMageController.ToEnumerable(), c));
        }

        public IEnumerable<BreachActivation> CreateBreachActivations(BaseController source, IEnumerable<BreachController> breachControllers)
        {
            return breachControllers.Select(b => new BreachActivation(this, source, b.OwnerMageController.ToEnumerable(), b));
        }

        public GainChargeActivation CreateGainChargeActivation(BaseController source, MageController mageController, bool requireAether = true)
        {
            return new GainChargeActivation(this, source, mageController.ToEnumerable(), mageController, requireAether);
        }

        public AbilityActivation CreateAbilityActivation(BaseController source, MageController mageController)
        {
            return new AbilityActivation(this, source, mageController.ToEnumerable(), mageController);
        }
        public IEnumerable<SupplyPileActivation> CreateSupplyPileActivations(BaseController source, MageController mageToGainCard, IEnumerable<LocationController> supplyPiles, bool ignoreCost = false, LocationController destination = null, bool isOptional = true, bool isExclusive = false, List<LocationController> additionalDestinationChoices = null)
        {
            return supplyPiles.Select(sp => new SupplyPileActivation(this, source, mageToGainCard.ToEnumerable(), sp, mageToGainCard, ignoreCost, destination, isOptional, isExclusive, additionalDestinationChoices));
        }
        public IEnumerable<DiscardPowerCardActivation> CreateDiscardPowerCardActivations(BaseController source, MageController mageDiscardingCard, IEnumerable<NemesisCardController> powerCardControllers)
        {
            return powerCardControllers.Select(cc => new DiscardPowerCardActivation(this, source, mageDiscardingCard.ToEnumerable(), cc));
        }
        public IEnumerable<DestroyCardActivation> CreateDestroyCardActivations(BaseController source, IEnumerable<MageController> decisionMakers, IEnumerable<CardController> destroyableCards, bool isOptional = false)
        {
            return destroyableCards.Select(cc => new DestroyCardActivation(this, source, decisionMakers, cc, isOptional));
        }
        public IEnumerable<DiscardPlayerCardActivation> CreateDiscardPlayerCardActivations(BaseController source, IEnumerable<CardController> cardControllers)
        {
            // The decision maker is the mage who owns the card's current location.
            return cardControllers.Select(cc => new DiscardPlayerCardActivation(this, source, cc.OwnerLocationController.OwnerMageController.ToEnumerable(), cc, true));
        }

        public IEnumerable<WhilePreppedActivation> CreateWhilePreppedActivations(BaseController source, IEnumerable<SpellPlayerCardController> spellCardControllers)
        {
            return spellCardControllers.Select(cc => new WhilePreppedActivation(this, source, cc.OwnerMageController.ToEnumerable(), cc));
        }
        public IEnumerator CreatePassiveWhilePreppedActivations(BaseController source, IEnumerable<SpellPlayerCardController> spellCardControllers)
        {
            // Only spells with a passive while-prepped effect run it, one after another.
            foreach (SpellPlayerCardController spell in spellCardControllers)
            {
                if (spell.HasPassiveWhilePreppedEffect)
                {
                    IEnumerator coroutine = spell.ActivatePassiveWhilePrepped();
                    ExhaustCoroutine(coroutine);
                    yield return StartCoroutine(coroutine);
                }
            }
        }
        public ContinueActivation CreateContinueActivation(BaseController source, MageController decisionMaker, ContinueReason reason)
        {
            return new ContinueActivation(this, source, decisionMaker.ToEnumerable(), reason);
        }

        public ContinueActivation CreateContinueActivation(BaseController source, IEnumerable<MageController> decisionMakers, ContinueReason reason)
        {
            return new ContinueActivation(this, source, decisionMakers, reason);
        }

        public IEnumerable<CastSpellActivation> CreateCastSpellActivations(BaseController source, MageController mageCastingSpell, IEnumerable<SpellPlayerCardController> spellCardControllers, int numberOfTimesToCast = 1, bool isExclusive = false, ActivationGroup group = null, bool shouldDiscard = true, Func<SpellPlayerCardController, IEnumerator> castSpellResponse = null)
        {
            List<DamageTargetController> requiredTargetChoices = null;
            // The override target is looked up once, with the casting mage as damage source, and
            // shared as the only required target for every spell.
            DamageTargetController overrideTarget = GetOverrideTarget(mageCastingSpell, SelectTargetReason.PlayerDealingDamage);
            if(overrideTarget != null)
            {
                requiredTargetChoices = new List<DamageTargetController>();
                requiredTargetChoices.Add(overrideTarget);
            }
            return spellCardControllers.Select(cc => new CastSpellActivation(this, source, mageCastingSpell.ToEnumerable(), mageCastingSpell, cc, numberOfTimesToCast, isExclusive, cc.DelayedTargeting, shouldDiscard, requiredTargetChoices, castSpellResponse));
        }
        #endregion Activation Creators
    }
}
