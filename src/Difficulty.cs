/*
 * Orders five difficulty levels, from Beginner at 0 up to Extinction.
 */
namespace Handelabra.AeonsEnd.Engine
{
	public enum Difficulty
	{
		Beginner,
		Standard,
		Veteran,
		Expert,
		Extinction
	}
}
