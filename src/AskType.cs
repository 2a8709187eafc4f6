/*
 * Names thirteen kinds of query about damage, breach costs, spell prepping, turn and draw starts,
 * supply piles, hand size and coroutine continuation.
 */
namespace Handelabra.AeonsEnd.Engine
{
	public enum AskType
	{
		DamageAdjustmentAmount,
		SetDamageAmount,
		OpenBreachCostAdjustment,
		FocusBreachCostAdjustment,
		CanDealDamage,
		CanSpellBePreppedToClosedBreach,
		MaxNumberOfSpellsForBreach,
		ActAtStartOfTurn,
		ActAtStartOfDraw,
		AddSupplyPile,
		AdjustMageDrawHandSize,
		MustDealDamageToTarget,
		CanContinueMidCoroutine
	}
}
