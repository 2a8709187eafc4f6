/*
 * Defines a card whose Play offers a choice between cutting focus and open costs by 3 until the
 * next breach action or end of turn, and destroying itself to deal 1 damage. The discount is a -3
 * adjustment on every breach of all mages, and TurnUsed records it with the current turn index.
 * The trigger undoes the discount with +3 and clears TurnUsed. While TurnUsed equals the current
 * turn, the focus and open cost asks also report -3.
 */
using Handelabra.AeonsEnd.Engine.Model;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.AeonsEnd.Engine.Controller
{
	public class FlexingDaggerCardController : PlayerCardController
	{
        /// <summary>
        /// Null while no discount is recorded.
        /// </summary>
        private int? TurnUsed
        {
            get
            {
                return GetPropertyInt("TurnUsed");
            }
            set
            {
                SetPropertyInt("TurnUsed", value);
            }
        }

        public FlexingDaggerCardController(GameController gameController, PlayerCard playerCard)
			: base(gameController, playerCard)
		{
            AddToAskList(AskType.FocusBreachCostAdjustment);
            AddToAskList(AskType.OpenBreachCostAdjustment);
        }

		public override IEnumerator Play()
		{
            // The discount effect gets a check that the owner mage has at least one closed breach;
            // the destroy effect gets null there.
            Effect reduceCostEffect = new Effect(GameController, "Reduce next focus/open cost by {GainAether3}", () => SetTurnUsedResponse(GameController.TurnIndex, -3), () => OwnerMageController.BreachControllers.Any(bc => !bc.IsOpen));
            Effect destroyEffect = new Effect(GameController, "Destroy this & deal 1 damage", DealDamageResponse, null);

            IEnumerator coroutine = GameController.ActivateSelectEffect(this, new Effect[] { reduceCostEffect, destroyEffect });
            GameController.ExhaustCoroutine(coroutine);
            yield return GameController.StartCoroutine(coroutine);
        }

        public override void AddTriggers()
        {
            // Fires after any BreachAction, or after leaving an end-of-turn state, but only while
            // a discount is recorded; the +3 cancels the earlier -3.
            AddTrigger<GameAction>(a => (a is BreachAction || ((a is ChangeStateAction) && (a as ChangeStateAction).FromStateController != null && (a as ChangeStateAction).FromStateController.IsEndOfTurn)) && TurnUsed != null, a => SetTurnUsedResponse(null, 3), TriggerTiming.After);
        }

        public override int? AskForFocusBreachCostAdjustment(BreachController breach)
        {
            // Comparing against the current turn index means a value left from an earlier turn
            // reduces nothing.
            if (TurnUsed.HasValueEqualTo(GameController.TurnIndex))
            {
                return -3;
            }

            return default(int?);
        }

        public override int? AskForOpenBreachCostAdjustment(BreachController breach)
        {
            if (TurnUsed.HasValueEqualTo(GameController.TurnIndex))
            {
                return -3;
            }

            return default(int?);
        }

        private IEnumerator SetTurnUsedResponse(int? turnIndex, int amount)
        {
            // Passing null clears the record, as the trigger does when it restores the cost.
            TurnUsed = turnIndex;

            // The adjustment reaches every breach of every mage, not only the owner's.
            IEnumerator coroutine = GameController.DoAction(GameController.AdjustBreachFocusOpenCost(this, MageControllers.SelectMany(m => m.BreachControllers), amount));
            GameController.ExhaustCoroutine(coroutine);
            yield return GameController.StartCoroutine(coroutine);
        }

        private IEnumerator DealDamageResponse()
        {
            // The card is destroyed before the damage is dealt.
            IEnumerator coroutine = GameController.DoAction(GameController.DestroyCard(this, this, MageController));
            GameController.ExhaustCoroutine(coroutine);
            yield return GameController.StartCoroutine(coroutine);

            coroutine = GameController.DealDamage(this, OwnerMageController, 1, null);
            GameController.ExhaustCoroutine(coroutine);
            yield return GameController.StartCoroutine(coroutine);
        }
    }
}
