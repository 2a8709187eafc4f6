/*
 * Abstract base for the engine's controllers, pairing a model (BaseModel) with the GameController
 * passed to its constructor. Most members forward to that GameController, handing it this
 * controller where a call needs one: activation factories, Find lookups, trigger registration, and
 * queries over stored activation results. Per-controller state lives in the model's property store
 * through the typed get/set helpers; cards and turn takers are stored as an instance number or
 * identifier and resolved back through the Find methods. The virtual hooks for turn start, draw,
 * asks, actions and triggers do nothing or return null here, and subclasses override them. The
 * only field of its own caches the chain built by FindSourcesRecursive.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    /// <summary>
    /// Subclasses supply BaseModel; every property helper and the Identifier and Title accessors
    /// read through it.
    /// </summary>
    public abstract class BaseController
    {
        /// <summary>
        /// Prefix put in front of any key used by SetPropertyCard and GetPropertyCardController, so
        /// a card is stored as an int under its own key; for example "Target" becomes
        /// "LookupCardByInstanceIdentifierTarget" and does not clash with a plain property named
        /// "Target".
        /// </summary>
        public const string LookupCardByInstanceIdentifier = "LookupCardByInstanceIdentifier";

        /// <summary>
        /// Cache for FindSourcesRecursive; its first element is the source it was built for, which
        /// is how that method tells whether the cache can be reused.
        /// </summary>
        private IEnumerable<BaseController> _sourcesRecursive;

        public abstract BaseModel BaseModel { get; }

        /// <summary>
        /// Yields null when BaseModel is null, through the null-conditional access.
        /// </summary>
        public string Identifier => BaseModel?.Identifier;

        /// <summary>
        /// Reads BaseModel directly with no null-conditional, unlike Identifier, and subclasses may
        /// override it.
        /// </summary>
        public virtual string Title => BaseModel.Title;

        /// <summary>
        /// Assigned only in the constructor; the Find methods test it for null before use, while
        /// the shortcuts and other forwarding helpers below do not.
        /// </summary>
        public GameController GameController { get; private set; }

        public bool IsCardController => this is CardController;

        public bool IsTurnTakerController => this is TurnTakerController;

        /// <summary>
        /// These shortcuts re-read GameController on every access and hold no copy of their own.
        /// </summary>
        protected DamageTargetController GraveholdController => GameController.GraveholdController;
        protected int NumberOfMages => GameController.NumberOfMages;
        protected Journal Journal => GameController.Journal;
        protected NemesisController NemesisController => GameController.NemesisController;
        protected LocationController TurnOrderDeck => GameController.TurnOrderDeck;
        protected LocationController TurnOrderDiscard => GameController.TurnOrderDiscard;
        protected MageController MageController => GameController.MageController;
        protected LocationController OutOfGame => GameController.OutOfGame;
        protected IEnumerable<MageController> MageControllers => GameController.MageControllers;
        protected StateController StateController => GameController.StateController;

        public BaseController(GameController gameController)
        {
            GameController = gameController;
        }

        /// <summary>
        /// Compares with ==, exactly as IsModel does further down.
        /// </summary>
        public bool IsBaseModel(BaseModel baseModel)
        {
            return BaseModel == baseModel;
        }

        /// <summary>
        /// Hands askType and this controller to GameController.AddToAskList.
        /// </summary>
        public void AddToAskList(AskType askType)
        {
            GameController.AddToAskList(askType, this);
        }

        /// <summary>
        /// Default coroutine yields a single null and ends; subclasses override it to act at the
        /// start of a turn.
        /// </summary>
        public virtual IEnumerator RunAtStartOfTurn()
        {
            yield return null;
        }

        /// <summary>
        /// Same single-yield default as RunAtStartOfTurn, for the start of the draw step.
        /// </summary>
        public virtual IEnumerator RunAtStartOfDraw()
        {
            yield return null;
        }

        #region CreateActivation methods

        /// <summary>
        /// Each factory in this region passes this controller as the first argument to the
        /// GameController method of the same name and returns its result unchanged.
        /// </summary>
        public IEnumerable<PlayCardActivation> CreatePlayCardActivations(IEnumerable<PlayerCardController> playerCardControllers)
        {
            return GameController.CreatePlayCardActivations(this, playerCardControllers);
        }

        public IEnumerable<PrepSpellActivation> CreatePrepSpellActivations(IEnumerable<SpellPlayerCardController> spellCardControllers)
        {
            return GameController.CreatePrepSpellActivations(this, spellCardControllers);
        }

        public IEnumerable<BreachActivation> CreateBreachActivations(IEnumerable<BreachController> breachControllers)
        {
            return GameController.CreateBreachActivations(this, breachControllers);
        }

        /// <summary>
        /// requireAether defaults to true and is passed straight through.
        /// </summary>
        public GainChargeActivation CreateGainChargeActivation(MageController mageController, bool requireAether = true)
        {
            return GameController.CreateGainChargeActivation(this, mageController, requireAether);
        }

        public AbilityActivation CreateAbilityActivation(MageController mageController)
        {
            return GameController.CreateAbilityActivation(this, mageController);
        }

        public IEnumerable<SupplyPileActivation> CreateSupplyPileActivations(MageController mageToGainCard, IEnumerable<LocationController> supplyPiles)
        {
            return GameController.CreateSupplyPileActivations(this, mageToGainCard, supplyPiles);
        }

        public IEnumerable<DiscardPowerCardActivation> CreateDiscardPowerCardActivations(MageController mageDiscardingCard, IEnumerable<NemesisCardController> powerCardControllers)
        {
            return GameController.CreateDiscardPowerCardActivations(this, mageDiscardingCard, powerCardControllers);
        }

        public IEnumerable<DestroyCardActivation> CreateDestroyCardActivations(IEnumerable<MageController> decisionMakers, IEnumerable<CardController> destroyableCards)
        {
            return GameController.CreateDestroyCardActivations(this, decisionMakers, destroyableCards);
        }

        public IEnumerable<DiscardPlayerCardActivation> CreateDiscardPlayerCardActivations(IEnumerable<PlayerCardController> playerCardControllers)
        {
            return GameController.CreateDiscardPlayerCardActivations(this, playerCardControllers);
        }

        public IEnumerable<WhilePreppedActivation> CreateWhilePreppedActivations(IEnumerable<SpellPlayerCardController> spellCardControllers)
        {
            return GameController.CreateWhilePreppedActivations(this, spellCardControllers);
        }
        /// <summary>
        /// An iterator method, so nothing in its body runs, not even the GameController call, until
        /// a caller iterates it. The same enumerator goes first to ExhaustCoroutine and then to
        /// StartCoroutine, whose result is yielded.
        /// </summary>
        public IEnumerator CreatePassiveWhilePreppedActivations(IEnumerable<SpellPlayerCardController> spellCardControllers)
        {
            var coroutine = GameController.CreatePassiveWhilePreppedActivations(this, spellCardControllers);
            GameController.ExhaustCoroutine(coroutine);
            yield return GameController.StartCoroutine(coroutine);
        }

        public ContinueActivation CreateContinueActivation(MageController decisionMaker, ContinueReason reason)
        {
            return GameController.CreateContinueActivation(this, decisionMaker, reason);
        }

        public IEnumerable<CastSpellActivation> CreateCastSpellActivations(MageController mageCastingSpell, IEnumerable<SpellPlayerCardController> spells)
        {
            return GameController.CreateCastSpellActivations(this, mageCastingSpell, spells);
        }
        #endregion CreateActivation methods


        /// <summary>
        /// Returns mySource followed by the sources it reports recursively. The result is cached
        /// per controller and rebuilt for a different mySource or when stopWhenTypeFound is passed.
        /// </summary>
        protected IEnumerable<BaseController> FindSourcesRecursive(BaseController mySource, Type stopWhenTypeFound = null)
        {
            // The cached list starts with the source it was built for (it is empty for a null
            // source); a call with stopWhenTypeFound always rebuilds the list and overwrites the
            // cache.
            if (_sourcesRecursive == null || stopWhenTypeFound != null || _sourcesRecursive.FirstOrDefault() != mySource)
            {
                // A null source gives an empty list, which the cache test then matches on later
                // null calls because FirstOrDefault of an empty list is null.
                var sources = new List<BaseController>();
                if (mySource != null)
                {
                    sources.Add(mySource);
                }

                // The stop test is an exact type match, so a subclass of stopWhenTypeFound does
                // not stop the walk. This early return hands back the one-element list without
                // storing it in _sourcesRecursive.
                if (stopWhenTypeFound != null && mySource != null && mySource.GetType() == stopWhenTypeFound)
                {
                    return sources;
                }

                // Only a GameAction or an Activation adds its own recursive sources after itself;
                // any other source yields just itself.
                if (mySource is GameAction)
                {
                    GameAction gameAction = mySource as GameAction;
                    sources.AddRange(gameAction.GetSourcesRecursive());
                }
                else if (mySource is Activation)
                {
                    Activation activation = mySource as Activation;
                    sources.AddRange(activation.GetSourcesRecursive());
                }

                // For example, a call with source A stores [A, ...]; a later call with A returns
                // that same list, and a call with B rebuilds and replaces it.
                _sourcesRecursive = sources;
            }

            return _sourcesRecursive;
        }

        #region Find methods
        /// <summary>
        /// Every Find method in this region returns null when GameController is null and otherwise
        /// forwards its argument unchanged.
        /// </summary>
        protected MageController FindMageController(Mage mage)
        {
            if (GameController != null)
            {
                return GameController.FindMageController(mage);
            }
            return null;
        }

        protected MageController FindMageController(Func<MageController, bool> criteria)
        {
            if (GameController != null)
            {
                return GameController.FindMageController(criteria);
            }

            return null;
        }

        protected StateController FindStateController(StateType stateType)
        {
            if (GameController != null)
            {
                return GameController.FindStateController(stateType);
            }
            return null;
        }

        protected StateController FindStateController(Func<StateController, bool> criteria)
        {
            if (GameController != null)
            {
                return GameController.FindStateController(criteria);
            }

            return null;
        }

        protected StateController FindStateController(State state)
        {
            if (GameController != null)
            {
                return GameController.FindStateController(state);
            }

            return null;
        }

        protected CardController FindCardController(Card card)
        {
            if (GameController != null)
            {
                return GameController.FindCardController(card);
            }
            return null;
        }

        protected CardController FindCardController(Func<CardController, bool> cardCriteria)
        {
            if (GameController != null)
            {
                return GameController.FindCardController(cardCriteria);
            }
            return null;
        }

        protected CardController FindCardController(string identifer)
        {
            if (GameController != null)
            {
                return GameController.FindCardController(identifer);
            }

            return null;
        }

        protected TurnTakerController FindTurnTakerController(Func<TurnTakerController, bool> criteria)
        {
            if (GameController != null)
            {
                return GameController.FindTurnTakerController(criteria);
            }
            return null;
        }

        protected TurnTakerController FindTurnTakerController(TurnTaker turnTaker)
        {
            if (GameController != null)
            {
                return GameController.FindTurnTakerController(turnTaker);
            }
            return null;
        }

        protected LocationController FindLocationController(Location location)
        {
            if (GameController != null)
            {
                return GameController.FindLocationController(location);
            }
            return null;
        }

        protected IEnumerable<CardController> FindCardControllers(Func<CardController, bool> cardCriteria)
        {
            if (GameController != null)
            {
                return GameController.FindCardControllers(cardCriteria);
            }
            return null;
        }

        protected IEnumerable<CardController> FindCardControllers(IEnumerable<Card> cards)
        {
            if (GameController != null)
            {
                // Unlike the other Find methods, this one copies the result into a list, so later
                // changes to the game do not alter what the caller holds.
                return GameController.FindCardControllers(cards).ToList();
            }
            return null;
        }

        protected IEnumerable<DamageTargetController> FindDamageTargetControllers(IEnumerable<DamageTarget> damageTargets)
        {
            if (GameController != null)
            {
                return GameController.FindDamageTargetControllers(damageTargets);
            }

            return null;
        }

        protected IEnumerable<DamageTargetController> FindDamageTargetControllers(Func<DamageTargetController, bool> targetCriteria)
        {
            if (GameController != null)
            {
                return GameController.FindDamageTargetControllers(targetCriteria);
            }

            return null;
        }
        protected IEnumerable<Activation> FindActivations(Func<Activation, bool> activationCriteria = null)
        {
            if (GameController != null)
            {
                return GameController.FindActivations(activationCriteria);
            }
            return null;
        }

        /// <summary>
        /// The generic overload forwards its typed criteria, null by default, to the matching
        /// generic GameController method.
        /// </summary>
        protected IEnumerable<T> FindActivations<T>(Func<T, bool> activationCriteria = null) where T : Activation
        {
            if (GameController != null)
            {
                return GameController.FindActivations(activationCriteria);
            }

            return null;
        }


        #endregion Find methods

        #region Perform methods
        /// <summary>
        /// Empty hook called with the action; subclasses override it to act before the action.
        /// </summary>
        public virtual void PerformBeforeAction(GameAction action)
        { }

        /// <summary>
        /// Empty hook; subclasses override it to act after the action.
        /// </summary>
        public virtual void PerformAfterAction(GameAction action)
        { }
        #endregion Perform methods

        #region Direct access to Activations

        /// <summary>
        /// Forwards with no null check on GameController, like HasActivations.
        /// </summary>
        protected bool IsActivated<T>(Func<T, bool> criteria = null) where T : Activation
        {
            return GameController.IsActivated(criteria);
        }

        protected bool HasActivations(BaseController source)
        {
            return GameController.HasActivations(source);
        }
        #endregion Direct access to Activations

        #region compares
        public bool IsModel(BaseModel baseModel)
        {
            return BaseModel == baseModel;
        }

        /// <summary>
        /// Uses LINQ Contains, so a null baseModels throws ArgumentNullException.
        /// </summary>
        public bool IsOneOfTheseModels(IEnumerable<BaseModel> baseModels)
        {
            return baseModels.Contains(BaseModel);
        }
        #endregion compares

        #region Breach/Spell checks
        /// <summary>
        /// The helpers in this region forward to GameController with no null check; ignoreOwnership
        /// defaults to false.
        /// </summary>
        protected bool CanSpellBePreppedToBreach(SpellPlayerCardController spell, BreachController breach, bool ignoreOwnership = false)
        {
            return GameController.CanSpellBePreppedToBreach(spell, breach, ignoreOwnership);
        }

        protected bool CanMageAffordPlayerCard(MageController mage, PlayerCardController playerCard)
        {
            return GameController.CanMageAffordPlayerCard(mage, playerCard);
        }
        protected int NumberOfTimesCardHasBeenPlayedThisTurn(string identifier)
        {
            return GameController.NumberOfTimesCardHasBeenPlayedThisTurn(identifier);
        }

        protected bool HasSpellBeenPreppedThisTurn(SpellPlayerCardController spell)
        {
            return GameController.HasSpellBeenPreppedThisTurn(spell);
        }

        protected IEnumerable<SpellPlayerCardController> GetSpellsPreppedThisTurn(Func<SpellPlayerCardController, bool> criteria = null)
        {
            return GameController.GetSpellsPreppedThisTurn(criteria);
        }
        #endregion Breach/Spell checks
        /// <summary>
        /// Reads the int property "DamagePreventedThisTurn", passing 0 as the default for an unset
        /// key, and casts the int? result to int.
        /// </summary>
        public int GetDamagePreventedThisTurn()
        {
            return (int)GetPropertyInt("DamagePreventedThisTurn", 0);
        }

        #region Ask virtual methods
        /// <summary>
        /// Every Ask method in this base class returns null. The nullable result lets a caller tell
        /// "no answer" apart from an answer of 0 or false, and subclasses override only the
        /// questions they answer.
        /// </summary>
        public virtual int? AskForDamageAdjustmentAmount(int? damageAmount = default(int?), SpellPlayerCardController spellToCast = null, DamageTargetController target = null, CastSpellActivation activation = null, bool duringCast = false, bool assumeMaximumPossible = true)
        {
            return null;
        }

        public virtual int? AskForSetDamageAmount(int? damageAmount = default(int?), SpellPlayerCardController spellToCast = null, DamageTargetController target = null)
        {
            return null;
        }

        public virtual int? AskForFocusBreachCostAdjustment(BreachController breach)
        {
            return null;
        }

        public virtual int? AskForOpenBreachCostAdjustment(BreachController breach)
        {
            return null;
        }

        public virtual bool? AskIfCanDealDamage(IDamageSource source, int amount, DamageTargetController target)
        {
            return null;
        }

        public virtual bool? AskIfSpellCanBePreppedToClosedBreach(SpellPlayerCardController spell, BreachController breach)
        {
            return null;
        }

        public virtual int? AskForMaxNumberOfSpellsForBreach(BreachController breach)
        {
            return null;
        }

        public virtual bool? AskIfAddsSupplyPile()
        {
            return null;
        }

        public virtual int? AskForMageDrawHandSizeAdjustment(MageController mage)
        {
            return null;
        }

        /// <summary>
        /// Returns null, not an empty sequence, so callers must handle null before enumerating.
        /// </summary>
        public virtual IEnumerable<LocationController> GetAdditionalSupplyPiles()
        {
            return null;
        }

        /// <summary>
        /// Returns null by default, meaning this controller names no target.
        /// </summary>
        public virtual DamageTargetController AskIfMustDealDamageToTarget(IDamageSource damageSource, SelectTargetReason reason)
        {
            return null;
        }
        #endregion Ask virtual methods

        #region Coroutine virtual methods

        /// <summary>
        /// Default yields once and ends, ignoring subControllerToContinue.
        /// </summary>
        public virtual IEnumerator ContinueMidCoroutine(BaseController subControllerToContinue = null)
        {
            yield return null;
        }

        #endregion Coroutine virtual methods

        #region Property get/set methods within the model
        /// <summary>
        /// All property helpers act on BaseModel's store, so state set here belongs to this
        /// controller's model.
        /// </summary>
        protected void ClearProperty(string key)
        {
            BaseModel.ClearProperty(key);
        }

        protected void SetPropertyString(string key, string value)
        {
            BaseModel.SetPropertyString(key, value);
        }

        protected void SetPropertyBool(string key, bool? value)
        {
            BaseModel.SetPropertyBool(key, value);
        }

        protected void SetPropertyInt(string key, int? value)
        {
            BaseModel.SetPropertyInt(key, value);
        }

        /// <summary>
        /// Stores the card's InstanceIdentifier rather than the controller, under the prefixed key.
        /// A null card passes null to SetPropertyInt under the same prefixed key. For example, a
        /// card with instance 7 and key "Target" stores 7 under
        /// "LookupCardByInstanceIdentifierTarget".
        /// </summary>
        protected void SetPropertyCard(string key, CardController card)
        {
            string cardKey = LookupCardByInstanceIdentifier + key;
            if(card != null)
            {
                SetPropertyInt(cardKey, card.InstanceIdentifier);
            }
            else
            {
                SetPropertyInt(cardKey, null);
            }
        }

        /// <summary>
        /// Stores the turn taker's Identifier as a plain string under key, with no prefix; a null
        /// controller stores a null string. GetPropertyTurnTakerController reverses this.
        /// </summary>
        protected void SetPropertyTurnTaker(string key, TurnTakerController turnTakerController)
        {
            string value = null;
            if (turnTakerController != null)
            {
                value = turnTakerController.Identifier;
            }
            SetPropertyString(key, value);
        }

        /// <summary>
        /// Joins Identifier and the instance number with no separator; for example, identifier
        /// "Card" and instance 12 give "Card12".
        /// </summary>
        private string GenerateUniqueCardString(CardController card)
        {
            return card.Identifier + card.InstanceIdentifier.ToString();
        }

        /// <summary>
        /// Forwards to the model's IncrementProperty under the unprefixed key.
        /// </summary>
        protected void IncrementIntProperty(string key)
        {
            BaseModel.IncrementProperty(key);
        }
        protected int? GetPropertyInt(string key, int? defaultValue = null)
        {
            return BaseModel.GetPropertyInt(key, defaultValue);
        }
        /// <summary>
        /// A stored value, false included, is returned as is; valueIfNotSet is used only when the
        /// model gives null. For example, an unset key with valueIfNotSet true gives true, while a
        /// stored false gives false.
        /// </summary>
        protected bool? GetPropertyBool(string key, bool? valueIfNotSet = null)
        {
            bool? value = BaseModel.GetPropertyBool(key);
            if (value != null)
            {
                return value.Value;
            }
            return valueIfNotSet;
        }

        protected string GetPropertyString(string key)
        {
            return BaseModel.GetPropertyString(key);
        }

        /// <summary>
        /// Reads the instance number saved by SetPropertyCard under the prefixed key and looks up
        /// the card controller whose InstanceIdentifier equals it. Returns null when nothing was
        /// stored, otherwise whatever FindCardController returns for that predicate.
        /// </summary>
        protected CardController GetPropertyCardController(string key)
        {
            string cardKey = LookupCardByInstanceIdentifier + key;
            int? cardInstance = GetPropertyInt(cardKey);
            if (cardInstance != null)
            {
                return FindCardController(cc => cc.InstanceIdentifier == cardInstance);
            }
            return null;
        }

        /// <summary>
        /// Reverses SetPropertyTurnTaker by matching the stored string against each controller's
        /// Identifier; an unset key returns null without a search.
        /// </summary>
        protected TurnTakerController GetPropertyTurnTakerController(string key)
        {
            string turnTakerIdentifier = GetPropertyString(key);
            if(turnTakerIdentifier != null)
            {
                return FindTurnTakerController(ttc => ttc.Identifier == turnTakerIdentifier);
            }
            return null;
        }
        #endregion Property get/set methods within the model

        #region Triggers

        /// <summary>
        /// Empty by default; subclasses override it to register triggers with the AddTrigger
        /// helpers below.
        /// </summary>
        public virtual void AddTriggers()
        {

        }

        /// <summary>
        /// Empty by default, as a separate hook from AddTriggers for out-of-play triggers.
        /// </summary>
        public virtual void AddOutOfPlayTriggers()
        {

        }
        /// <summary>
        /// A null additionalCriteria becomes an always-true predicate. The trigger then fires after
        /// a ChangeStateAction only when the destination state belongs to turnTakerController, has
        /// stateType, and passes additionalCriteria.
        /// </summary>
        public void AddChangeStateTrigger(TurnTakerController turnTakerController, StateType stateType, Func<ChangeStateAction, IEnumerator> response, Func<ChangeStateAction, bool> additionalCriteria)
        {
            if(additionalCriteria == null)
            {
                additionalCriteria = ((ChangeStateAction c) => true);
            }

            AddTrigger<ChangeStateAction>((ChangeStateAction a) => a.ToStateController.OwnerTurnTakerController == turnTakerController && a.ToStateController.StateType == stateType && additionalCriteria(a), response, TriggerTiming.After);
        }
        /// <summary>
        /// Registers with this controller as the owner; priority defaults to Standard and
        /// isOutOfPlayTrigger to false.
        /// </summary>
        public ITrigger AddTrigger<T>(Func<T, bool> criteria, Func<T, IEnumerator> response, TriggerTiming triggerTiming, TriggerPriority triggerPriority = TriggerPriority.Standard, bool isOutOfPlayTrigger = false) where T : GameAction
        {
            return GameController.AddTrigger(this, criteria, response, triggerTiming, triggerPriority, isOutOfPlayTrigger);
        }

        /// <summary>
        /// Fires before a DealDamageAction, and only when its OriginalDamageAction is null and
        /// criteria also holds; criteria is not called for any action that has an
        /// OriginalDamageAction.
        /// </summary>
        public void AddDamageSourceTrigger(Func<DealDamageAction, bool> criteria, Func<DealDamageAction, IEnumerator> response)
        {
            AddTrigger<DealDamageAction>(dd => dd.OriginalDamageAction == null && criteria(dd), response, TriggerTiming.Before);
        }

        public void RemoveTrigger(ITrigger trigger)
        {
            GameController.RemoveTrigger(trigger);
        }


        #endregion Triggers



        #region More Criteria Checks
        /// <summary>
        /// Matches the exact runtime type, so an action of a subclass of T returns false. A null
        /// criteria is treated as always true.
        /// </summary>
        bool IsGameAction<T>(GameAction action, Func<T, bool> criteria) where T : GameAction
        {
            if (criteria == null)
            {
                criteria = (T a) => true;
            }
            if (action.GetType().Equals(typeof(T)) && criteria(action as T))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Same exact-type rule as IsGameAction; the cast to T runs only after the type test
        /// passes, because &amp;&amp; stops at the first false.
        /// </summary>
        bool IsActivation<T>(Activation activation, Func<T, bool> criteria) where T : Activation
        {
            if (criteria == null)
            {
                criteria = (T a) => true;
            }
            if (activation.GetType().Equals(typeof(T)) && criteria((T)activation))
            {
                return true;
            }

            return false;
        }


        #endregion Criteria Checks

        #region Results api

        #region DidX
        protected bool DidSelectCard(IEnumerable<SelectCardActivation> storedResults, int index = 0)
        {
            return GameController.DidSelectCard(storedResults, index);
        }

        protected bool DidSelectTurnTaker(IEnumerable<SelectTurnTakerActivation> storedResults)
        {
            return GameController.DidSelectTurnTaker(storedResults);
        }

        /// <summary>
        /// Looks only at the first stored result: an empty sequence, a null SelectedTarget, or a
        /// non-mage target each give false.
        /// </summary>
        protected bool DidSelectMage(IEnumerable<SelectTargetActivation> storedResults)
        {
            return storedResults.Any() && storedResults.First().SelectedTarget != null && storedResults.First().SelectedTarget.IsMage;
        }

        /// <summary>
        /// Same first-result rule as the target overload, applied to SelectedTurnTaker.
        /// </summary>
        protected bool DidSelectMage(IEnumerable<SelectTurnTakerActivation> storedResults)
        {
            return storedResults.Any() && storedResults.First().SelectedTurnTaker != null && storedResults.First().SelectedTurnTaker.IsMage;
        }

        protected bool DidSelectBreach(IEnumerable<SelectBreachActivation> storedResults)
        {
            return GameController.DidSelectBreach(storedResults);
        }

        /// <summary>
        /// True when at least one stored activation reports its card discarded; an empty sequence
        /// gives false.
        /// </summary>
        protected bool DidDiscardPlayerCards(IEnumerable<DiscardPlayerCardActivation> storedResults)
        {
            return storedResults.Any((DiscardPlayerCardActivation dc) => dc.WasCardDiscarded);
        }

        protected bool DidDiscardPlayerCards(IEnumerable<DiscardCardAction> storedResults)
        {
            return storedResults.Any((DiscardCardAction dc) => dc.WasCardDiscarded);
        }

        protected bool DidDestroyCards(IEnumerable<DestroyCardAction> storedResults)
        {
            return storedResults.Any((DestroyCardAction dc) => dc.WasCardDestroyed);
        }

        /// <summary>
        /// False for any action that is not a DestroyCardAction, so any GameAction may be passed
        /// in.
        /// </summary>
        protected bool DidDestroyCard(GameAction action)
        {
            return action is DestroyCardAction && (action as DestroyCardAction).WasCardDestroyed;
        }

        /// <summary>
        /// Accepts a null sequence and returns false. An activation counts only when it has at
        /// least one PlayCardAction.
        /// </summary>
        protected bool DidPlayCard(IEnumerable<PlayCardActivation> storedResults)
        {
            if (storedResults != null)
            {
                return storedResults.Any((PlayCardActivation a) => a.PlayCardActions != null && a.PlayCardActions.Any());
            }
            return false;
        }

        /// <summary>
        /// Accepts a null sequence, like DidPlayCard, and is true when any activation spent
        /// charges.
        /// </summary>
        protected bool DidSpendCharges(IEnumerable<SpendChargesActivation> storedResults)
        {
            if (storedResults != null)
            {
                return storedResults.Any((SpendChargesActivation a) => a.DidSpendAnyCharges);
            }
            return false;

        }
        #endregion DidX

        #region Get Results

        /// <summary>
        /// Deferred LINQ: the filter runs when the caller enumerates, so it reflects the
        /// activations' state at that moment. Results with no card, or whose card was not
        /// discarded, are skipped.
        /// </summary>
        protected IEnumerable<CardController> GetDiscardedCards(IEnumerable<DiscardPlayerCardActivation> storedResults)
        {
            return storedResults.Where((DiscardPlayerCardActivation d) => d.PlayerCardToDiscard != null && d.WasCardDiscarded).Select((DiscardPlayerCardActivation d) => d.PlayerCardToDiscard);
        }
        /// <summary>
        /// Same deferred filter as GetDiscardedCards, keeping cards that were actually destroyed.
        /// </summary>
        protected IEnumerable<CardController> GetDestroyedCards(IEnumerable<DestroyCardActivation> storedResults)
        {
            return storedResults.Where((DestroyCardActivation d) => d.CardToDestroy != null && d.WasCardDestroyed).Select((DestroyCardActivation d) => d.CardToDestroy);
        }
        /// <summary>
        /// Keeps only results that gained a card; deferred in the same way.
        /// </summary>
        protected IEnumerable<PlayerCardController> GetGainedCards(IEnumerable<SupplyPileActivation> storedResults)
        {
            return storedResults.Where((SupplyPileActivation d) => d.CardThatWasGained != null).Select((SupplyPileActivation d) => d.CardThatWasGained);
        }

        protected CardController GetSelectedCard(IEnumerable<SelectCardActivation> storedResults, int index = 0)
        {
            return GameController.GetSelectedCard(storedResults, index);
        }

        protected TurnTakerController GetSelectedTurnTaker(IEnumerable<SelectTurnTakerActivation> storedResults)
        {
            return GameController.GetSelectedTurnTaker(storedResults);
        }

        /// <summary>
        /// Uses the same first-result test as DidSelectMage, then converts that turn taker with
        /// ToMage; returns null otherwise.
        /// </summary>
        protected MageController GetSelectedMage(IEnumerable<SelectTurnTakerActivation> storedResults)
        {
            if (DidSelectMage(storedResults))
            {
                return storedResults.First().SelectedTurnTaker.ToMage();
            }
            return null;
        }

        /// <summary>
        /// As the turn-taker overload, but converts the first SelectedTarget.
        /// </summary>
        protected MageController GetSelectedMage(IEnumerable<SelectTargetActivation> storedResults)
        {
            if (DidSelectMage(storedResults))
            {
                return storedResults.First().SelectedTarget.ToMage();
            }
            return null;
        }

        protected BreachController GetSelectedBreach(IEnumerable<SelectBreachActivation> storedResults)
        {
            return GameController.GetSelectedBreach(storedResults);
        }

        /// <summary>
        /// Always returns a new list, empty when nothing was played or storedResults is null. It
        /// flattens every PlayCardAction in order; for example, one activation with two actions and
        /// one with none give two cards. Cast throws if a played card is not a
        /// PlayerCardController.
        /// </summary>
        protected IEnumerable<PlayerCardController> GetPlayedCards(IEnumerable<PlayCardActivation> storedResults)
        {
            List<PlayerCardController> playedCards = new List<PlayerCardController>();
            if (DidPlayCard(storedResults))
            {
                playedCards.AddRange(storedResults.Where((PlayCardActivation a) => a.PlayCardActions != null && a.PlayCardActions.Any()).SelectMany((PlayCardActivation a) => a.PlayCardActions).Select((PlayCardAction a) => a.CardBeingPlayed).Cast<PlayerCardController>());
            }
            return playedCards;
        }
        #endregion Get Results

        #endregion Results api

        #region GameController Results override methods

        /// <summary>
        /// Called by the main Coroutine AskIfGameShouldContinue. The controllers are provided a chance to 
        /// interupt the EndTheGame actions from progressing and instead supply their own GameActions.
        /// </summary>
        public virtual bool? HasContinuableCoroutineFinished()
        {
            // Returns null here; subclasses return a value to take part.
            return null;
        }

        /// <summary>
        /// Returns true unless a subclass overrides it.
        /// </summary>
        public virtual bool ShouldRevealSourceAllowSave()
        {
            return true;
        }
        #endregion GameController Results override methods
    }
}
