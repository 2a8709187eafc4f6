/*
 * Defines a spell that destroys cards from its mage's hand when cast, with 2 passed as the count,
 * and adds 3 damage per card destroyed. Cast records the count in NumberOfCardsDestroyed. The
 * damage trigger fires only once that count is set, applies it, then resets it to null. The same
 * field tells the preview whether to estimate from hand size or report the actual count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.AeonsEnd.Engine.Model;
using System.Collections;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class ConsumingVoidCardController : SpellPlayerCardController
    {
		public ConsumingVoidCardController(GameController gameController, PlayerCard playerCard)
			: base(gameController, playerCard)
		{
            AddToAskList(AskType.DamageAdjustmentAmount);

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
			List<DestroyCardActivation> storedResults = new List<DestroyCardActivation>();
			IEnumerable<CardController> cardsInHand = this.MageController.Hand.CardControllers;
			IEnumerator coroutine = this.GameController.ActivateDestroyCards(this, cardsInHand, this.DecisionMakers, storedResults, true, true, 2);
			GameController.ExhaustCoroutine(coroutine);
			yield return GameController.StartCoroutine(coroutine);

            // Destroying nothing stores 0, not null, so the trigger still fires and adds 0.
            NumberOfCardsDestroyed = GetDestroyedCards(storedResults).Count();
		}

        /// <summary>
        /// Null while no cast result is pending; Cast sets it and IncreaseDamageResponse clears it.
        /// </summary>
        private int? NumberOfCardsDestroyed = null;


        private IEnumerator IncreaseDamageResponse(DealDamageAction dd)
        {
            // Example: 2 destroyed cards give 2 * 3 = 6 extra damage.
            IEnumerator coroutine = this.GameController.DoAction(this.GameController.AdjustDamageAmount(this, dd, NumberOfCardsDestroyed.Value * 3 /* +3 damage for each card destroyed */));
            GameController.ExhaustCoroutine(coroutine);
            yield return GameController.StartCoroutine(coroutine);

            // Resetting keeps this count from reaching a later cast or preview.
            NumberOfCardsDestroyed = null;
        }

        public override void AddTriggers()
        {
            AddDamageSourceTrigger(
                dd => dd.SourceSpellController == this     // This card is the source of this damage
                    && NumberOfCardsDestroyed != null,
                IncreaseDamageResponse
                );

        }



        /// <summary>
        /// Preview caps at 2 cards: a hand of 1 gives 3, a hand of 2 or more gives 6. Once cast, the
        /// cards destroyed count instead.
        /// </summary>
        public override int? AskForDamageAdjustmentAmount(int? damageAmount = default, SpellPlayerCardController spellToCast = null, DamageTargetController target = null, CastSpellActivation activation = null, bool duringCast = false, bool assumeMaximumPossible = true)
        {
            // When the player is casting this spell, tell them the maximum possible damage based on how many cards they have in their hand.
            if ((NumberOfCardsDestroyed == null && assumeMaximumPossible && spellToCast == this && MageController.Hand.NumberOfCards > 0)
                || (spellToCast == this && NumberOfCardsDestroyed > 0))
            {
                if ((NumberOfCardsDestroyed == null && assumeMaximumPossible && MageController.Hand.NumberOfCards > 1) || (NumberOfCardsDestroyed > 1))
                {
                    return 6;
                }
                else
                {
                    return 3;
                }
            }
            // A cast that destroyed nothing, or an ask about another spell, gets the base answer.
            return base.AskForDamageAdjustmentAmount(damageAmount, spellToCast, target, activation, duringCast, assumeMaximumPossible);
        }
    }
}
