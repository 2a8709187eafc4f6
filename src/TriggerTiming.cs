/*
 * Marks whether a trigger fires before or after its game action.
 */
namespace Handelabra.AeonsEnd.Engine
{
	public enum TriggerTiming
	{
		Before,
		After
	}
}
