/*
 * Names six kinds of card effect, such as cast, power and strike.
 */
namespace Handelabra.AeonsEnd.Engine
{
	public enum EffectType
	{
		Cast,
		Persistent,
		Power,
		ToDiscard,
		WhilePrepped,
		Strike
	}
}
