/*
 * Names ten states, splitting casting into start, middle and end, and adding a start of draw.
 */
namespace Handelabra.AeonsEnd.Engine
{
	public enum StateType
	{
		StartOfTurn,
		StartOfCasting,
		Casting,
		EndOfCasting,
		Main,
		Draw,
		EndOfTurn,
		DetermineNextTurn,
		GameSetup,
		StartOfDraw
	}
}
