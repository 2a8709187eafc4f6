/*
 * Distinguishes selecting a player who suffers damage from one who deals it.
 */
namespace Handelabra.AeonsEnd.Engine
{
	public enum SelectTargetReason
	{
		PlayerToSufferDamage,
		PlayerDealingDamage,
	}
}
