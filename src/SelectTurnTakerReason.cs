/*
 * Lists eleven reasons for choosing a turn taker, such as gaining life, charges or cards.
 */
namespace Handelabra.AeonsEnd.Engine
{
	public enum SelectTurnTakerReason
	{
		GainLife,
		GainCharges,
		GainCard,
		DiscardCards,
		SufferDamage,
		DestroyCards,
		MostOpenedBreaches,
		DrawCards,
		WildTurnOrderCard,
		NemesisUnique,
		LoseCharges
	}
}
