/*
 * Names four moments when an ability may be used, including during any main phase.
 */
namespace Handelabra.AeonsEnd.Engine
{
	public enum AbilityTiming
	{
		MainPhase,
		TurnOrderCardDrawn,
		NemesisDrawPhase,
		AnyMainPhase
	}
}
