/*
 * Names seven phases, from start of turn to determining the next turn, plus game setup.
 */
namespace Handelabra.AeonsEnd.Engine
{
	public enum PhaseType
	{
		StartOfTurn,
		Casting,
		Main,
		Draw,
		EndOfTurn,
		DetermineNextTurn,
		GameSetup
	}
}
