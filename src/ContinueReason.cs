/*
 * Names seven reasons to continue: six finished activities and the night phase.
 */
namespace Handelabra.AeonsEnd.Engine
{
	public enum ContinueReason
	{
		FinishedMainPhase,
		FinishedCastingSpells,
		FinishedUsingAbilities,
		FinishedDiscardingPlayerCards,
		FinishedDestroyingCards,
		FinishedSpendingCharges,
		NightPhase
	}
}
