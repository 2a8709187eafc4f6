/*
 * Names turn order slots for four mages, the nemesis and a wild card.
 */
namespace Handelabra.AeonsEnd.Engine
{
	public enum TurnOrder
	{
		MageOne,
		MageTwo,
		MageThree,
		MageFour,
		Nemesis,
		Wild,
	}
}
