/*
 * Ranks triggers as High, Standard or Low, with High first at value 0.
 */
namespace Handelabra.AeonsEnd.Engine
{
	public enum TriggerPriority
	{
		High,
		Standard,
		Low
	}
}
