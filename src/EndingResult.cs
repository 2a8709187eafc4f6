/*
 * Lists two winning and three losing ways a game can end.
 */
namespace Handelabra.AeonsEnd.Engine
{
	public enum EndingResult
	{
		WinNemesisDestroyed,
		WinNemesisNoCards,
		LoseMagesExhausted,
		LoseGraveholdDestroyed,
		LoseUniqueNemesis
	}
}
