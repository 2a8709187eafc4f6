/*
 * Names five quantities by which the turn taker with the most is chosen.
 */
namespace Handelabra.AeonsEnd.Engine
{
	public enum TurnTakerWithMostReason
	{
		PreppedSpells,
		CurrentLife,
		OpenedBreaches,
		Charges,
		Cards
	}
}
