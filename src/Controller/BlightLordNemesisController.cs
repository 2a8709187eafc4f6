using System.Collections;
using System.Collections.Generic;
using Handelabra.AeonsEnd.Engine.Model;
using System.Linq;
using Handelabra.AeonsEnd.Engine.Model.Definitions;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    /// <summary>
    /// 
    /// </summary>
    public class BlightLordNemesisController : NemesisController
    {
        /// <summary>
        /// This identifier both builds the Tainted Jade cards and matches them in the destroy
        /// trigger, so both uses must agree.
        /// </summary>
        public const string TaintedJadeIdentifier = "TaintedJade";
        #region CONSTRUCTOR

        /// <summary>
        /// 
        /// </summary>
        /// <param name="gameController"></param>
        /// <param name="nemesis"></param>
        public BlightLordNemesisController(GameController gameController, Nemesis nemesis)
            : base(gameController, nemesis)
        {
            AddToAskList(AskType.AddSupplyPile);
            // Setup only runs while the pile is not yet face up, so a second controller over the
            // same nemesis does not add the jades again.
            if (!TaintedJadePile.Location.OverrideShowCardsFaceUp)
			{
                TaintedJadePile.Location.SetOverrideShowCardsFaceUp(true);
                // Setup the Tainted Jade pile.
                // 4 Tainted Jades plus 1 for each mage.
                // Two fewer Tainted Jades when playing the increased difficulty version of the nemesis.
                int numberOfTaintedJades = NumberOfMages + 4;
                if (IncreasedDifficulty)
				{
                    numberOfTaintedJades -= 2;
				}

                PlayerCardDefinition jadeDefinition = DefinitionCache.GetPlayerCardDefinition(TaintedJadeIdentifier);
                for (int i = 0; i < numberOfTaintedJades; i++)
				{
                    // The jades are created here rather than taken from a deck list, with no
                    // owner, so they belong to no mage until gained.
                    PlayerCard jade = new PlayerCard(jadeDefinition, null, null, null, false);
                    TaintedJadePile.Location.AddCard(jade);
				}
            }
        }

        #endregion CONSTRUCTOR

        #region OVERRIDES

        public override bool? AskIfAddsSupplyPile()
        {
            return true;
        }

        public override IEnumerable<LocationController> GetAdditionalSupplyPiles()
        {
            return TaintedJadePile.ToEnumerable();
        }

        /// <summary>
        /// Returns the nemesis specific deck as our TaintedJadePile
        /// and the nemesis tokens as our TaintedTrack.
        /// </summary>
        public LocationController TaintedJadePile
        {
            get
            {
                return this.NemesisSpecificDeck;
            }
        }

        public int TaintedTrack 
        {
            get
            {
                return this.Tokens;
            }
        }

        /// <summary>
        /// Blight Lord special rule: When a tainted jade would be destroyed it returns to the tainted jade pile.
        /// </summary>
        public override void AddTriggers()
        {
            base.AddTriggers();
            // Any destroyed Tainted Jade returns to its pile, whoever owns it, so the pile can be
            // refilled.
            AddTrigger<DestroyCardAction>(dc => dc.CardBeingDestroyed.Identifier == BlightLordNemesisController.TaintedJadeIdentifier,
                                          dc => this.ReturnToTaintedJadePileResponse(dc), TriggerTiming.Before, TriggerPriority.Standard);

            // Blight Lord special rule: When a mage would gain a tainted jade from an empty pile, they suffer 1 damage, but do not gain it.
            AddTrigger<GainCardAction>(gc => gc.SupplyPile == this.TaintedJadePile && gc.SupplyPile.NumberOfCards == 0,
                                       gc => this.DamageInsteadOfGainResponse(gc), TriggerTiming.Before, TriggerPriority.Standard);

            // The condition is tested at the start of each turn; with 1 jade left the track
            // advances 1 step, with 0 left it advances 2.
            AddChangeStateTrigger(this, StateType.StartOfTurn, cs => this.CountTaintedJadeResponse(cs), 
                                  cs => this.TaintedJadePile.NumberOfCards < 2);
        }

        private IEnumerator ReturnToTaintedJadePileResponse(DestroyCardAction dc)
        {
            dc.OverrideDestroyDestination(this.TaintedJadePile);
            yield return null;
        }

        private IEnumerator DamageInsteadOfGainResponse(GainCardAction gc)
        {
            GameAction cancelAction = GameController.CancelAction(this, gc);
            IEnumerator cancelCoroutine = GameController.DoAction(cancelAction);
            GameController.ExhaustCoroutine(cancelCoroutine);
            yield return GameController.StartCoroutine(cancelCoroutine);

            cancelCoroutine = GameController.DealDamage(this, this, 1, gc.MageGainingCard);
            GameController.ExhaustCoroutine(cancelCoroutine);
            yield return GameController.StartCoroutine(cancelCoroutine);
        }

        private IEnumerator CountTaintedJadeResponse(ChangeStateAction cs)
		{
            // The count is read before the first advance in case that step's effects change the
            // pile size.
            int taintedJadeCount = this.TaintedJadePile.NumberOfCards;

            // At the start of the turn with fewer than 2 tainted jades left, advance the Tainted Track.
            GameAction nemesisAction = GameController.NemesisUniqueAction(this, 1);
            IEnumerator nemesisCoroutine = GameController.DoAction(nemesisAction);
            GameController.ExhaustCoroutine(nemesisCoroutine);
            yield return GameController.StartCoroutine(nemesisCoroutine);

            // If there are no Tainted Jades left, advance the track once more.
            if (taintedJadeCount == 0)
			{
                nemesisAction = GameController.NemesisUniqueAction(this, 1);
                nemesisCoroutine = GameController.DoAction(nemesisAction);
                GameController.ExhaustCoroutine(nemesisCoroutine);
                yield return GameController.StartCoroutine(nemesisCoroutine);
            }
		}

        /// <summary>
        /// Blight Lord Unleash - a mage gains 1 Tainted Jade.
        /// </summary>
        /// <returns></returns>
        public override IEnumerator Unleash()
        {
            IEnumerator coroutine = this.GainTaintedJades(1);            
            GameController.ExhaustCoroutine(coroutine);
            yield return GameController.StartCoroutine(coroutine);
        }

        public IEnumerator GainTaintedJades(int numberToGain = 1, MageController mageToGain = null, System.Func<TurnTakerController, LocationController> overrideDestination = null)
        {
            SelectTurnTakerReason selectionType = SelectTurnTakerReason.GainCard;

            for (int i = 0; i < numberToGain; i++)
            {
                // Once the pile is empty, selection asks who suffers damage, but GainCard is still
                // called; the gain trigger turns it into 1 damage.
                if (this.TaintedJadePile.NumberOfCards == 0)
                {
                    // Cant gain tainted jade when the pile is empty...suffer 1 damage instead.
                    selectionType = SelectTurnTakerReason.SufferDamage;
                }

                if (overrideDestination == null)
                {
                    // A destination of null leaves the gained card going wherever the default gain
                    // sends it.
                    overrideDestination = (tt => null);
                }

                if (mageToGain == null)
                {
                    // A selected mage gains a tainted jade.
                    IEnumerator gainTaintedJadeRoutine = this.GameController.SelectTurnTakersAndDoAction(this, this.MageControllers.Cast<TurnTakerController>().ToList(),
                        (tt) => this.GameController.DoAction(GameController.GainCard(this, this.TaintedJadePile, tt.ToMage(), overrideDestination(tt))),
                        selectionType);
                    this.GameController.ExhaustCoroutine(gainTaintedJadeRoutine);
                    yield return this.GameController.StartCoroutine(gainTaintedJadeRoutine);
                }
                else
				{
                    // The given mage gains a tainted jade.
                    IEnumerator gainTaintedJadeRoutine = this.GameController.DoAction(GameController.GainCard(this, this.TaintedJadePile, mageToGain, overrideDestination(mageToGain)));
                    GameController.ExhaustCoroutine(gainTaintedJadeRoutine);
                    yield return GameController.StartCoroutine(gainTaintedJadeRoutine);
                }                
            }
        }

        /// <summary>
        /// Advance the Tainted Track, which has specific rules.
        /// </summary>
        /// <returns></returns>
        public override IEnumerator PerformNemesisUniqueAction(int? numberForAction = null)
        {
            // Advance the track first.
            if (numberForAction != null)
			{
                IEnumerator advanceRoutine = GameController.AdjustNemesisTokens(this, numberForAction.Value);
                GameController.ExhaustCoroutine(advanceRoutine);
                yield return GameController.StartCoroutine(advanceRoutine);
            }

            // Check for what happens on each track.
            // Track 2 - Graveholds suffers 7 damage
            if (TaintedTrack == 2)
			{
                IEnumerator damageRoutine = GameController.DealDamage(this, this, 7, GraveholdController);
                GameController.ExhaustCoroutine(damageRoutine);
                yield return GameController.StartCoroutine(damageRoutine);
            }
            // Track 4 - A mage with the lowest current life suffers 4 damage
            else if (TaintedTrack == 4)
			{
                IEnumerable<MageController> magesWithLowest = GameController.GetMageWithMostOrLeast(TurnTakerWithMostReason.CurrentLife, false);
                // Only mages sharing the lowest current life may be chosen; a tie lets a mage be
                // selected among them.
                IEnumerator damageRoutine = GameController.SelectTargetAndDealDamage(this, this, 4, dt => magesWithLowest.Contains<DamageTargetController>(dt), SelectTargetReason.PlayerToSufferDamage);
                GameController.ExhaustCoroutine(damageRoutine);
                yield return GameController.StartCoroutine(damageRoutine);
            }
            // Track 6 - self-heal 10 life.
            else if (TaintedTrack == 6)
			{
                GameAction gainAction = GameController.GainLife(this, this, 10);
                IEnumerator gainRoutine = GameController.DoAction(gainAction);
                GameController.ExhaustCoroutine(gainRoutine);
                yield return GameController.StartCoroutine(gainRoutine);
            }
            // Track 8 and beyond - the mages lose the game.
            else if (TaintedTrack >= 8)
			{
                GameAction endAction = GameController.GameOver(this, EndingResult.LoseUniqueNemesis);
                IEnumerator endRoutine = GameController.DoAction(endAction);
                GameController.ExhaustCoroutine(endRoutine);
                yield return GameController.StartCoroutine(endRoutine);
            }
        }

        #endregion OVERRIDES
    }
}
