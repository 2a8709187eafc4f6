using System;
using System.Collections;
using System.Collections.Generic;
using Handelabra.AeonsEnd.Engine.Model;
using System.Linq;
using Handelabra.AeonsEnd.Engine.Controller;
using Handelabra.AeonsEnd.Engine.Model.Definitions;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    /// <summary>
    /// 
    /// </summary>
    public class CrookedMaskNemesisController : NemesisController
    {
        #region CONSTRUCTOR

        /// <summary>
        /// 
        /// </summary>
        /// <param name="gameController"></param>
        /// <param name="nemesis"></param>
        public CrookedMaskNemesisController(GameController gameController, Nemesis nemesis)
            : base(gameController, nemesis)
        {
            // These two asks make the engine call RunAtStartOfTurn and RunAtStartOfDraw, so
            // corruptions in hand are checked twice per turn.
            AddToAskList(AskType.ActAtStartOfTurn);
            AddToAskList(AskType.ActAtStartOfDraw);
        }

        #endregion CONSTRUCTOR

        #region OVERRIDES

        /// <summary>
        /// Returns the nemesis specific deck, which is our CorruptionDeck.
        /// </summary>
        public LocationController CorruptionDeck
        {
            get
            {
                return this.NemesisSpecificDeck;
            }
        }

        /// <summary>
        /// Shuffle the Corruption deck to begin with.
        /// </summary>
        /// <returns></returns>
        public override IEnumerator SetupGame()
        {
            var shuffleAction = GameController.ShuffleCards(this, this.CorruptionDeck);
            var shuffleCoroutine = GameController.DoAction(shuffleAction);
            GameController.ExhaustCoroutine(shuffleCoroutine);
            yield return GameController.StartCoroutine(shuffleCoroutine);

            // On top of that, the corruptions in the deck are kept hidden.
            foreach (var c in this.CorruptionDeck.CardControllers)
			{
                // Corruptions are marked as not known to exist, so the shuffled order and the
                // contents of the deck stay hidden from players.
                c.SetKnownExistence(false);
            }
        }

        /// <summary>
        /// Register triggers to redirect corruptions when they are destroyed, to prevent them from going into the Nemesis discard pile.
        /// </summary>
        public override void AddTriggers()
        {
            // Before timing lets the destination be replaced before the card reaches the nemesis
            // discard pile.
            AddTrigger<DestroyCardAction>(dc => dc.CardBeingDestroyed.IsNemesisCard && (dc.CardBeingDestroyed as NemesisCardController).IsCorruption,
                                          dc => this.CorruptionDestroyResponse(dc), TriggerTiming.Before, TriggerPriority.Standard);

            // If anything shuffles the corruption deck, keep the related cards hidden.
            AddTrigger<ShuffleCardsAction>(s => s.LocationWithCardsBeingShuffled == CorruptionDeck,
                                           s => this.ObfuscateCorruptionsResponse(s), TriggerTiming.After, TriggerPriority.Standard);
        }

        /// <summary>
        /// Select a mage who gains 1 corruption into their deck, then shuffles their discard pile into their deck.
        /// If impossible (No corruptions left in the deck) then Gravehold suffers 2 damage instead.
        /// </summary>
        /// <returns></returns>
        public override IEnumerator Unleash()
        {
            List<SelectTurnTakerActivation> storedResults = new List<SelectTurnTakerActivation>();
            var coroutine = GameController.ActivateSelectTurnTaker(this, storedResults, this.MageControllers, SelectTurnTakerReason.NemesisUnique);
            GameController.ExhaustCoroutine(coroutine);
            yield return this.GameController.StartCoroutine(coroutine);

            TurnTakerController selectedTT = GetSelectedTurnTaker(storedResults);
            if (selectedTT != null)
            {
                // The corruption goes into the deck before the discard is added, so the following
                // shuffle mixes it in with both.
                coroutine = this.CrookedMaskGainCorruption(selectedTT.Deck);
                GameController.ExhaustCoroutine(coroutine);
                yield return GameController.StartCoroutine(coroutine);

                // The whole discard pile moves, so an empty discard adds nothing, but the deck is
                // still shuffled.
                var cardsToMove = selectedTT.Discard.CardControllers;
                var moveAction = this.GameController.BulkMoveCards(this, cardsToMove, selectedTT.Deck, MoveCardReason.ShuffleCardsIntoLocation, true);
                coroutine = GameController.DoAction(moveAction);
                GameController.ExhaustCoroutine(coroutine);
                yield return GameController.StartCoroutine(coroutine);

                var shuffleAction = GameController.ShuffleCards(this, selectedTT.Deck);
                coroutine = GameController.DoAction(shuffleAction);
                GameController.ExhaustCoroutine(coroutine);
                yield return GameController.StartCoroutine(coroutine);
            }
		}

        /// <summary>
        /// Gain 1 corruption, and place it into the named location.
        /// </summary>
        /// <returns></returns>
        public IEnumerator CrookedMaskGainCorruption(LocationController destination, int numberOfCorruptions = 1)
        {
			// Each missing corruption costs Gravehold 2 damage, so asking for 3 with 1 left gives
			// one corruption and 2 damage.
			for (int i = 0; i < numberOfCorruptions; i++)
			{
                CorruptionCardController corruption = CorruptionDeck.GetTopCards(1).FirstOrDefault() as CorruptionCardController;
                if (corruption != null)
                {
                    GameAction gainCorruptionAction = GameController.MoveCard(this, corruption, destination, MoveCardReason.GainCard);
                    IEnumerator gainCorruptionCoroutine = GameController.DoAction(gainCorruptionAction);
                    GameController.ExhaustCoroutine(gainCorruptionCoroutine);
                    yield return GameController.StartCoroutine(gainCorruptionCoroutine);
                    // Set the owner for effects activated from the corruption.
                    corruption.OwnerMage = destination.OwnerMageController;
                }
                else
                {
                    // If the Corruption deck is empty, Gravehold suffers 2 damage instead.
                    IEnumerator damageCoroutine = this.GameController.DealDamage(this, this, 2, this.GraveholdController);
                    this.GameController.ExhaustCoroutine(damageCoroutine);
                    yield return this.GameController.StartCoroutine(damageCoroutine);
                }
            }
        }

        private IEnumerator CorruptionDestroyResponse(DestroyCardAction dc)
        {
            // Corruption cards can't go into the Nemesis discard pile.
            // They return to the Corruption deck instead.
            if (!IncreasedDifficulty)
			{
                // Index 0 places the destroyed corruption on the bottom of the Corruption deck,
                // per the parameter's position argument.
                dc.OverrideDestroyDestination(CorruptionDeck, 0);
			}
			else
			{
                // On increased difficulty, sends a corruption to some mage's Discard pile (not gravehold).
                IEnumerator selectRoutine = GameController.SelectTurnTakersAndDoAction(this, MageControllers.ToList<TurnTakerController>(),
                    ttc => ChangeCorruptionDestroyDestinationResponse(dc, ttc.Discard),
                    SelectTurnTakerReason.NemesisUnique, null, 1, null, false, true);
                GameController.ExhaustCoroutine(selectRoutine);
                yield return GameController.StartCoroutine(selectRoutine);
            }
        }

        public IEnumerator ChangeCorruptionDestroyDestinationResponse(DestroyCardAction dc, LocationController location)
		{
            // Send the corruption to the given location instead.
            dc.OverrideDestroyDestination(location);

            // The override takes effect at once; yielding null only ends the coroutine.
            yield return null;
        }

        /// <summary>
        /// At the start of the turn resolve all of the Corruptions
        /// </summary>
        /// <returns></returns>
        public override IEnumerator RunAtStartOfTurn()
        {
            // Corruptions are only resolved on a turn owned by a mage; nemesis and Gravehold turns
            // skip this.
            if (StateController.OwnerMageController != null)
            {
                IEnumerator resolveCoroutine = this.ResolveCorruptions();
                GameController.ExhaustCoroutine(resolveCoroutine);
                yield return GameController.StartCoroutine(resolveCoroutine);
            }
        }

        /// <summary>
        /// At the start of the Draw phase resolve all of the corruptions
        /// </summary>
        /// <returns></returns>
        public override IEnumerator RunAtStartOfDraw()
        {
            if (StateController.OwnerMageController != null)
            {
                IEnumerator resolveCoroutine = this.ResolveCorruptions();
                GameController.ExhaustCoroutine(resolveCoroutine);
                yield return GameController.StartCoroutine(resolveCoroutine);
            }
        }

        private IEnumerator ResolveCorruptions()
        {
            // Find all the corruptions in the Mage's hand
            // Any that were not resolved this turn must be resolved.
            List<CardController> corruptions = this.MageController.Hand.CardControllers.Where(
                c => c.IsNemesisCard && c.ToNemesisCard().IsCorruption && (c as CorruptionCardController).ResolvedTurnIndex != this.GameController.TurnIndex).ToList();

            // Only resolve if there are any corruptions to resolve.
            if (corruptions.Any())
            {
                // The selection count is the full list, so every unresolved corruption in hand is
                // resolved, with the mage picking the order.
                IEnumerator activateCoroutine = this.GameController.SelectCardsAndDoAction(this, corruptions,
                    (CardController cc) => (cc as CorruptionCardController).BaseResolveCorruption(), SelectCardReason.NemesisUnique, null, corruptions.Count, this.MageController.ToEnumerable());
                GameController.ExhaustCoroutine(activateCoroutine);
                yield return GameController.StartCoroutine(activateCoroutine);
            }
        }

        private IEnumerator ObfuscateCorruptionsResponse(ShuffleCardsAction sc)
        {
            foreach (var c in CorruptionDeck.CardControllers)
            {
                c.SetKnownExistence(false);
            }
           
            yield return null;
        }

        #endregion OVERRIDES
    }
}
