/*
 * Gives three reasons to select a breach: prep, destroy or focus.
 */
namespace Handelabra.AeonsEnd.Engine
{
	public enum SelectBreachReason
	{
		PrepSpell,
		DestroyBreach,
		FocusBreach
	}
}
