/*
 * Names five nemesis card kinds: attack, minion, power, strike and corruption.
 */
namespace Handelabra.AeonsEnd.Engine
{
	public enum NemesisCardType
	{
		Attack,
		Minion,
		Power,
		Strike,
		Corruption
	}
}
