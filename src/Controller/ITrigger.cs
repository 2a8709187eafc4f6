/*
 * Describes a reaction to a game action: the action type, source controller, before-or-after
 * timing, priority, an out-of-play flag, a match test and a coroutine that runs it.
 */
using System;
using System.Collections;

namespace Handelabra.AeonsEnd.Engine.Controller
{
	public interface ITrigger
	{
		Type ActionType { get; }

		BaseController Source { get; }

		TriggerTiming TriggerTiming { get; }

		TriggerPriority TriggerPriority { get; }

		bool IsOutOfPlayTrigger { get; }

		bool DoesMatchTypeAndCriteria(GameAction action);

		IEnumerator RunTrigger(GameAction action);
	}
}
