/*
 * Names the three player card kinds: gem, spell and relic.
 */
namespace Handelabra.AeonsEnd.Engine
{
	public enum PlayerCardType
	{
		Gem,
		Spell,
		Relic
	}
}
