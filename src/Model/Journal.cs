using System;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.AeonsEnd.Engine.Model
{
    /// <summary>
    /// A container like class used to keep track of all important events that happen throughout a game of Aeon's End. The contents of the journal can be used by other classes or to piece together or log what happened in a game during a session or across multiple sessions.
    /// </summary>
    [Serializable]
    public class Journal
    {

        /// <summary>
        /// An enumeration of all the journal entries that have been added to this journal.
        /// </summary>
        public IEnumerable<JournalEntry> JournalEntries
        {
            get
            {
                // Hands out the live backing list rather than a copy, so queries made while
                // entries are still being recorded see the new entries and can fail with a
                // modified-collection error if enumerated during an add.
                return _journalEntries;
            }
        }

        /// <summary>
        /// Always non-null after construction; entries are stored in the order they were recorded,
        /// which is the order every query returns them in.
        /// </summary>
        private List<JournalEntry> _journalEntries = null;

        public Journal()
        {
            _journalEntries = new List<JournalEntry>();
        }

        #region Add Journal Entries

        /// <summary>
        /// Every Record method funnels through here, so this is the single place to hook ordering,
        /// filtering or notification of new entries.
        /// </summary>
        private void AddJournalEntry(JournalEntry entry)
        {
            _journalEntries.Add(entry);
        }

        /// <summary>
        /// Create a new UseActivationJournalEntry and add it to the journal.
        /// </summary>
        public void RecordUseActivationJournalEntry(Game game, 
                                                    BaseModel source, 
                                                    string activationType, 
                                                    string instanceIdentifier, 
                                                    Mage mage = null, 
                                                    Breach breach = null, 
                                                    bool? openOrFocusBreach = null, 
                                                    Card card = null, 
                                                    DamageTarget damageTarget = null, 
                                                    int? effectIndex = null, 
                                                    TurnTaker turnTaker = null, 
                                                    int? amount = null, 
                                                    Location supplyPile = null, 
                                                    Location destination = null, 
                                                    IEnumerable<string> otherActivations = null,
                                                    List<Location> additionalDestinations = null
            )
        {
            // Arguments are passed positionally, so the order here must match the entry's
            // constructor exactly; several neighbours share a type (mage, breach, card, turn
            // taker, both locations) and a swap would still compile.
            UseActivationJournalEntry ret = new UseActivationJournalEntry(game, 
                                                                          source, 
                                                                          activationType, 
                                                                          instanceIdentifier, 
                                                                          mage, 
                                                                          breach, 
                                                                          openOrFocusBreach, 
                                                                          card, 
                                                                          damageTarget, 
                                                                          effectIndex, 
                                                                          turnTaker,
                                                                          amount, 
                                                                          supplyPile, 
                                                                          destination, 
                                                                          otherActivations,
                                                                          additionalDestinations);

            AddJournalEntry(ret);
        }

        /// <summary>
        /// Create a new FocusBreachJournalEntry and add it to the journal.
        /// </summary>
        public void RecordFocusBreachJournalEntry(Game game, Breach breach, int initialRotation, int newRotation)
        {
            // Both rotations are kept so a reader can tell how far the breach turned in this one
            // step, for example 1 to 2 is a single quarter turn.
            FocusBreachJournalEntry ret = new FocusBreachJournalEntry(game, breach, initialRotation, newRotation);
            AddJournalEntry(ret);
        }

        /// <summary>
        /// Create a new PlayCardJournalEntry and add it to the journal.
        /// </summary>
        public void RecordPlayCardJournalEntry(Game game, TurnTaker turnTakerThatPlayedCard, Card cardPlayed, BaseModel playSource)
        {
            PlayCardJournalEntry ret = new PlayCardJournalEntry(game, turnTakerThatPlayedCard, cardPlayed, playSource);
            AddJournalEntry(ret);
        }

        /// <summary>
        /// Create a new PrepSpellJournalEntry and add it to the journal.
        /// </summary>
        public void RecordPrepSpellJournalEntry(Game game, Mage mageThatPreppedSpell, PlayerCard preppedSpell)
        {
            PrepSpellJournalEntry ret = new PrepSpellJournalEntry(game, mageThatPreppedSpell, preppedSpell);
            AddJournalEntry(ret);
        }

        /// <summary>
        /// Create a new AdjustChargesJournalEntry and add it to the journal.
        /// </summary>
        public void RecordAdjustChargesJournalEntry(Game game, Mage mageToAdjust, int newChargeValue, int oldChargeValue, bool wereLost)
        {
            // The new value comes before the old one here, the reverse of what the name order
            // suggests to a reader; keep callers in this order.
            AdjustChargesJournalEntry ret = new AdjustChargesJournalEntry(game, mageToAdjust, newChargeValue, oldChargeValue, wereLost);
            AddJournalEntry(ret);
        }

        /// <summary>
        /// Create a new DrawCardsJournalEntry and add it to the journal.
        /// </summary>
        public void RecordDrawCardsJournalEntry(Game game, Mage mageDrawingCards, IEnumerable<Card> cardsDrawn)
        {
            DrawCardsJournalEntry ret = new DrawCardsJournalEntry(game, mageDrawingCards, cardsDrawn);
            AddJournalEntry(ret);
        }

        /// <summary>
        /// Create a new ChangeStateJournalEntry and add it to the journal.
        /// </summary>
        public void RecordChangeStateJournalEntry(Game game, State toState, State fromState)
        {
            ChangeStateJournalEntry ret = new ChangeStateJournalEntry(game, toState, fromState);
            AddJournalEntry(ret);
        }

        /// <summary>
        /// Create a new CastSpellJournalEntry and add it to the journal.
        /// </summary>
        public void RecordCastSpellJournalEntry(Game game, Mage mageCastingSpell, PlayerCard spellBeingCast, bool shouldDiscardSpell, DamageTarget target, List<Breach> castingBreaches, bool delayedTargeting, BaseModel castSource = null)
        {
            CastSpellJournalEntry ret = new CastSpellJournalEntry(game, mageCastingSpell, spellBeingCast, shouldDiscardSpell, target, castingBreaches, delayedTargeting, castSource);
            AddJournalEntry(ret);
        }

        /// <summary>
        /// Create a new DealDamageJournalEntry and add it to the journal.
        /// </summary>
        public void RecordDealDamageJournalEntry(Game game, BaseModel damageSource, int amount, DamageTarget damageTarget)
        {
            DealDamageJournalEntry ret = new DealDamageJournalEntry(game, damageSource, amount, damageTarget);
            AddJournalEntry(ret);
        }

        /// <summary>
        /// Create a new GainCardJournalEntry and add it to the journal.
        /// </summary>
        public void RecordGainCardJournalEntry(Game game, Mage mageGainingCard, PlayerCard cardGained)
        {
            GainCardJournalEntry ret = new GainCardJournalEntry(game, mageGainingCard, cardGained);
            AddJournalEntry(ret);
        }

        /// <summary>
        /// Create a new AdjustAetherJournalEntry and add it to the journal.
        /// </summary>
        public void RecordAdjustAetherJournalEntry(Game game, Mage mageToAdjust, int newAetherValue, int oldAetherValue, bool wasReset)
        {
            // As with charges, the new aether value precedes the old, and wasReset marks a reset
            // rather than a spend or gain.
            AdjustAetherJournalEntry ret = new AdjustAetherJournalEntry(game, mageToAdjust, newAetherValue, oldAetherValue, wasReset);
            AddJournalEntry(ret);
        }

        /// <summary>
        /// Create a new UseAbilityJournalEntry and add it to the journal.
        /// </summary>
        public void RecordUseAbilityJournalEntry(Game game, Mage mageUsingAbility)
        {
            UseAbilityJournalEntry ret = new UseAbilityJournalEntry(game, mageUsingAbility);
            AddJournalEntry(ret);
        }

        /// <summary>
        /// Create a new NewCardKnowledgeJournalEntry and add it to the journal.
        /// </summary>
        public void RecordNewCardKnowledgeJournalEntry(Game game, BaseModel revealingSource, List<Card> cardsWithNewKnowledge)
        {
            NewCardKnowledgeJournalEntry ret = new NewCardKnowledgeJournalEntry(game, revealingSource, cardsWithNewKnowledge);
            AddJournalEntry(ret);
        }

        #endregion Add Journal Entries

        #region Find Journal Entries

        /// <summary>
        /// Query function that uses a criteria to find a generic type of JournalEntry from the journal.
        /// Only used as a template function for the following query functions.
        /// </summary>
        public IEnumerable<T> FindJournalEntries<T>(Func<T, bool> criteria) where T : JournalEntry
        {
            // OfType filters by runtime type, so entry subclasses also match a query for their
            // base type.
            IEnumerable<T> ret = JournalEntries.OfType<T>();

            // A null criteria returns every entry of type T instead of throwing.
            if (criteria != null)
            {
                // Where is deferred, so the result reflects the journal at enumeration time, not
                // at the time of the call.
                ret = ret.Where(criteria);
            }

            return ret;
        }

        /// <summary>
        /// Query function that uses a criteria to find FocusBreachJournalEntries in the journal.
        /// </summary>
        public IEnumerable<FocusBreachJournalEntry> FindFocusBreachJournalEntries(Func<FocusBreachJournalEntry, bool> criteria)
        {
            // The typed wrappers below only fix T for callers; they add no filtering of their own
            // and inherit the deferred, null-criteria behaviour.
            IEnumerable<FocusBreachJournalEntry> ret = FindJournalEntries(criteria);
            return ret;
        }

        /// <summary>
        /// Query function that uses a criteria to find PlayCardJournalEntries in the journal.
        /// </summary>
        public IEnumerable<PlayCardJournalEntry> FindPlayCardJournalEntries(Func<PlayCardJournalEntry, bool> criteria)
        {
            IEnumerable<PlayCardJournalEntry> ret = FindJournalEntries(criteria);
            return ret;
        }

        /// <summary>
        /// Query function that uses a criteria to find PrepSpellJournalEntries in the journal.
        /// </summary>
        public IEnumerable<PrepSpellJournalEntry> FindPrepSpellJournalEntries(Func<PrepSpellJournalEntry, bool> criteria)
        {
            IEnumerable<PrepSpellJournalEntry> ret = FindJournalEntries(criteria);
            return ret;
        }

        /// <summary>
        /// Query function that uses a criteria to find UseActivationJournalEntries in the journal.
        /// </summary>
        public IEnumerable<UseActivationJournalEntry> FindUseActivationJournalEntries(Func<UseActivationJournalEntry, bool> criteria)
        {
            IEnumerable<UseActivationJournalEntry> ret = FindJournalEntries(criteria);
            return ret;
        }

        /// <summary>
        /// Query function that uses a criteria to find AdjustChargesJournalEntries in the journal.
        /// </summary>
        public IEnumerable<AdjustChargesJournalEntry> FindAdjustChargesJournalEntries(Func<AdjustChargesJournalEntry, bool> criteria)
        {
            IEnumerable<AdjustChargesJournalEntry> ret = FindJournalEntries(criteria);
            return ret;
        }

        /// <summary>
        /// Query function that uses a criteria to find DrawCardsJournalEntries in the journal.
        /// </summary>
        public IEnumerable<DrawCardsJournalEntry> FindDrawCardsJournalEntries(Func<DrawCardsJournalEntry, bool> criteria)
        {
            IEnumerable<DrawCardsJournalEntry> ret = FindJournalEntries(criteria);
            return ret;
        }

        /// <summary>
        /// Query function that uses a criteria to find ChangeStateJournalEntries in the journal.
        /// </summary>
        public IEnumerable<ChangeStateJournalEntry> FindChangeStateJournalEntries(Func<ChangeStateJournalEntry, bool> criteria)
        {
            IEnumerable<ChangeStateJournalEntry> ret = FindJournalEntries(criteria);
            return ret;
        }

        /// <summary>
        /// Query function that uses a criteria to find CastSpellJournalEntries in the journal.
        /// </summary>
        public IEnumerable<CastSpellJournalEntry> FindCastSpellJournalEntries(Func<CastSpellJournalEntry, bool> criteria)
        {
            IEnumerable<CastSpellJournalEntry> ret = FindJournalEntries(criteria);
            return ret;
        }

        /// <summary>
        /// Query function that uses a criteria to find DealDamageJournalEntries in the journal.
        /// </summary>
        public IEnumerable<DealDamageJournalEntry> FindDealDamageJournalEntries(Func<DealDamageJournalEntry, bool> criteria)
        {
            IEnumerable<DealDamageJournalEntry> ret = FindJournalEntries(criteria);
            return ret;
        }

        /// <summary>
        /// Query function that uses a criteria to find GainCardJournalEntries in the journal.
        /// </summary>
        public IEnumerable<GainCardJournalEntry> FindGainCardJournalEntries(Func<GainCardJournalEntry, bool> criteria)
        {
            IEnumerable<GainCardJournalEntry> ret = FindJournalEntries(criteria);
            return ret;
        }

        /// <summary>
        /// Query function that uses a criteria to find AdjustAetherJournalEntries in the journal.
        /// </summary>
        public IEnumerable<AdjustAetherJournalEntry> FindAdjustAetherJournalEntries(Func<AdjustAetherJournalEntry, bool> criteria)
        {
            IEnumerable<AdjustAetherJournalEntry> ret = FindJournalEntries(criteria);
            return ret;
        }

        /// <summary>
        /// Query function that uses a criteria to find UseAbilityJournalEntries in the journal.
        /// </summary>
        public IEnumerable<UseAbilityJournalEntry> FindUseAbilityJournalEntries(Func<UseAbilityJournalEntry, bool> criteria)
        {
            IEnumerable<UseAbilityJournalEntry> ret = FindJournalEntries(criteria);
            return ret;
        }

        #endregion Find Journal Entries

        #region Overrides

        /// <summary>
        /// Get the string summary of this journal.
        /// </summary>
        public override string ToString()
        {
            // Lists every entry, so the string grows with the length of the game.
            return $"[{GetType().Name}: JournalEntries={JournalEntries.ToCommaList()}]";
        }

        #endregion Overrides
    }
}
