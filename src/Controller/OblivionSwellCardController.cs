/*
 * Makes a spell that adds the cost of a discarded gem to its own damage and gives a prepped
 * once-per-turn aether bonus. Because ShouldCastBeforeDamage is true, Cast runs before damage is
 * dealt and stores the discarded gem's cost in DiscardedGemCost. The damage-source trigger then
 * reads that cost, adds it to this spell's damage and clears it. The prepped effect stamps the
 * current turn index into a card property, and moving the card wipes that stamp.
 * AskForDamageAdjustmentAmount predicts the bonus for callers before or during the cast.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using Handelabra.AeonsEnd.Engine.Model;
using Handelabra.AeonsEnd.Engine.Controller;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class OblivionSwellCardController : SpellPlayerCardController
    {
        /// <summary>
        /// Null means no gem has been discarded for the pending damage, and the damage trigger only
        /// fires while this holds a value.
        /// </summary>
        private int? DiscardedGemCost = null;

        public OblivionSwellCardController(GameController gameController, PlayerCard playerCard)
            : base(gameController, playerCard)
        {
            AddToAskList(AskType.DamageAdjustmentAmount);
        }

        public override void AddTriggers()
        {
            base.AddTriggers();

            // Only damage whose source spell is this card gets the bonus, and only after Cast has
            // recorded a gem cost.
            AddDamageSourceTrigger((DealDamageAction dd) => dd.SourceSpellController == this && DiscardedGemCost.HasValue, IncreaseDamageResponse);
            // Any move of this card clears the once-per-turn stamp, so a card that is re-prepped
            // can use its prepped effect again.
            this.AddTrigger<MoveCardAction>((MoveCardAction mc) => mc.CardBeingMoved == this, ResetCardPropertiesResponse, TriggerTiming.After, TriggerPriority.Standard, false);
        }

        public override bool HasActiveWhilePreppedEffect
        {
            get
            {
                // The prepped effect is offered only while the controlling mage is the card's
                // owner.
                return MageController == OwnerMageController;
            }
        }
        public override bool CanResolveWhilePreppedEffect(MageController mageController)
        {
            // Usable only from a breach, and only if the stamped turn index differs from the
            // current one; a cleared stamp never matches, so the effect is allowed.
            return OwnerLocationController.IsBreach && GetPropertyInt(WhilePreppedHasBeenUsedThisTurn) != GameController.TurnIndex;
        }

        private const string WhilePreppedHasBeenUsedThisTurn = "WhilePreppedHasBeenUsedThisTurn";
        public override IEnumerator WhilePreppedEffect()
        {
            IEnumerator coroutine = GameController.DoAction(GameController.GainAether(this, MageController, 1), true);
            GameController.ExhaustCoroutine(coroutine);
            yield return GameController.StartCoroutine(coroutine);

            // The turn is stamped after the aether is gained, so the block in
            // CanResolveWhilePreppedEffect applies for the rest of this turn.
            SetPropertyInt(WhilePreppedHasBeenUsedThisTurn, GameController.TurnIndex);
        }

        private IEnumerator ResetCardPropertiesResponse(MoveCardAction mc)
        {
            SetPropertyInt(WhilePreppedHasBeenUsedThisTurn, null);
            yield return null;
        }

        public override bool ShouldCastBeforeDamage
        {
            get
            {
                return true;
            }
        }
        public override IEnumerator Cast(MageController mage, DamageTargetController target, List<BreachController> breaches)
        {
            List<DiscardCardAction> storedResults = new List<DiscardCardAction>();
            // Only gems in the mage's hand can be chosen; storedResults collects the discard
            // actions that actually happened.
            IEnumerator coroutine = GameController.SelectAndDiscardCardsFromHand(this, MageController, null, 1, null, true, (CardController cc) => cc.IsPlayerCard && cc.ToPlayerCard().IsGem, storedResults);
            GameController.ExhaustCoroutine(coroutine);
            yield return GameController.StartCoroutine(coroutine);

            // If nothing was discarded, DiscardedGemCost stays null and no damage bonus applies.
            if (DidDiscardPlayerCards(storedResults))
            {
                var discardedCard = storedResults.First().CardBeingDiscarded;
                DiscardedGemCost = discardedCard.ToPlayerCard().Cost;
            }
        }
        private IEnumerator IncreaseDamageResponse(DealDamageAction dd)
        {
            IEnumerator coroutine = GameController.DoAction(GameController.AdjustDamageAmount(this, dd, DiscardedGemCost.Value, false), true);
            GameController.ExhaustCoroutine(coroutine);
            yield return GameController.StartCoroutine(coroutine);

            // Cleared after the adjustment so the cost cannot carry over to a later damage event.
            DiscardedGemCost = null;
        }

        public override int? AskForDamageAdjustmentAmount(int? damageAmount = default(int?), SpellPlayerCardController spellToCast = null, DamageTargetController target = null, CastSpellActivation activation = null, bool duringCast = false, bool assumeMaximumPossible = true)
        {
            if(spellToCast == this)
            {
                // Gems with cost 0 are left out because they would add nothing.
                var possibleDiscards = MageController.Hand.CardControllers.Where(cc => cc.IsPlayerCard && cc.ToPlayerCard().IsGem && cc.ToPlayerCard().Cost > 0);
                if (assumeMaximumPossible && possibleDiscards.Any())
                {
                    // The estimate takes the priciest gem; with gems costing 3 and 5 in hand, the
                    // answer is 5.
                    var mostExpensiveCard = possibleDiscards.OrderByDescending(cc => cc.ToPlayerCard().Cost).First();
                    return mostExpensiveCard.ToPlayerCard().Cost;
                }
                else if(DiscardedGemCost.HasValue && spellToCast == this)
                {
                    return DiscardedGemCost;
                }
            }
            return base.AskForDamageAdjustmentAmount(damageAmount, spellToCast, target, activation, duringCast, assumeMaximumPossible);
        }
    }
}
