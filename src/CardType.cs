/*
 * Separates cards into player, nemesis and turn order kinds.
 */
namespace Handelabra.AeonsEnd.Engine
{
	public enum CardType
	{
		Player,
		Nemesis,
		TurnOrder
	}
}
