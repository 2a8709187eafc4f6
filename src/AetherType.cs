/*
 * Names ten aether kinds, covering card types, breach actions, power discards, spell casting,
 * vortex and card effects.
 */
namespace Handelabra.AeonsEnd.Engine
{
	public enum AetherType
	{
		Charge,
		Gem,
		Relic,
		Spell,
		OpenBreach,
		FocusBreach,
		DiscardPowerCard,
		CastSpell,
		Vortex,
		CardEffect
	}
}
