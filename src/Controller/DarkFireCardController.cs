/*
 * Defines a spell that discards cards from its mage's hand when cast, with 2 passed as the count,
 * and adds 3 damage per card discarded. Cast stores the count in NumberOfCardsDiscarded. The
 * damage trigger requires that count, applies it and resets it to null. The preview ask reports 3
 * or 6, from the hand size or from the stored count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.AeonsEnd.Engine.Model;
using System.Collections;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class DarkFireCardController : SpellPlayerCardController
    {

		public DarkFireCardController(GameController gameController, PlayerCard playerCard)
			: base(gameController, playerCard)
		{
            AddToAskList(AskType.DamageAdjustmentAmount);
        }

        public override void AddTriggers()
        {
            // Gating on a stored count means damage is adjusted only after Cast has run.
            AddDamageSourceTrigger(
                dd => dd.SourceSpellController == this     // This card is the source of this damage
                    && NumberOfCardsDiscarded != null,
                IncreaseDamageResponse
                );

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
            List<DiscardPlayerCardActivation> storedResults = new List<DiscardPlayerCardActivation>();
            IEnumerator coroutine = GameController.ActivateDiscardCardsFromHand(this, MageController, 2, storedResults, true);
            GameController.ExhaustCoroutine(coroutine);
            yield return GameController.StartCoroutine(coroutine);

            // Discarding nothing stores 0, which still lets the trigger fire with a +0 adjustment.
            NumberOfCardsDiscarded = (GetDiscardedCards(storedResults).Count());
        }

        /// <summary>
        /// Null between casts; set by Cast, cleared by IncreaseDamageResponse.
        /// </summary>
        private int? NumberOfCardsDiscarded = null;


        private IEnumerator IncreaseDamageResponse(DealDamageAction dd)
        {
            // Example: discarding 2 cards adds 2 * 3 = 6.
            IEnumerator coroutine = this.GameController.DoAction(this.GameController.AdjustDamageAmount(this, dd, NumberOfCardsDiscarded.Value * 3 /* +3 damage for each card discarded */));
            GameController.ExhaustCoroutine(coroutine);
            yield return GameController.StartCoroutine(coroutine);

            NumberOfCardsDiscarded = null;
        }


        public override int? AskForDamageAdjustmentAmount(int? damageAmount = default, SpellPlayerCardController spellToCast = null, DamageTargetController target = null, CastSpellActivation activation = null, bool duringCast = false, bool assumeMaximumPossible = true)
        {
            if ((assumeMaximumPossible && spellToCast == this && MageController.Hand.NumberOfCards > 0)
                || (NumberOfCardsDiscarded > 0))
            {
                // Gives 6 when the hand holds more than one card while the maximum is assumed, or
                // when more than one card was discarded; otherwise 3.
                if ((assumeMaximumPossible && MageController.Hand.NumberOfCards > 1) || (NumberOfCardsDiscarded > 1))
                {
                    return 6;
                }
                else
                {
                    return 3;
                }
            }
            // Any other case, including a cast that discarded nothing, gets the base answer.
            return base.AskForDamageAdjustmentAmount(damageAmount, spellToCast, target, activation, duringCast, assumeMaximumPossible);
        }


    }
}
