/*
 * Binds a response coroutine to one GameAction subtype T, together with criteria, timing, priority
 * and source. DoesMatchTypeAndCriteria tests the action's type before the criteria. RunTrigger
 * then casts the action to T, runs the response through GameController, and logs an error instead
 * when the response yields no coroutine.
 */
using System;
using System.Collections;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    /// <summary>
    /// Small class to hold references to a game action type, criteria on that action, the timing of
    /// the trigger, and the response that will execute when the trigger goes off.
    /// </summary>
    public class Trigger<T> : ITrigger where T : GameAction
    {
        public GameController GameController { get; private set; }
        public Type ActionType { get { return typeof(T); } }
        public Func<T, bool> Criteria { get; private set; }
        public TriggerTiming TriggerTiming { get; private set; }
        public TriggerPriority TriggerPriority { get; private set; }
        public Func<T, IEnumerator> Response { get; private set; }
        public BaseController Source { get; private set; }
        public bool IsOutOfPlayTrigger { get; private set; }

        /// <summary>
        /// A trigger with no source controller is reported as coming from "GameController".
        /// </summary>
        public string SourceString { get { if (Source == null) return "GameController"; return Source.Title; } }

        // The response is invoked as an Enumerable.
        public Trigger(GameController gameController, BaseController source, Func<T, bool> criteria, Func<T, IEnumerator> response, TriggerTiming timing, TriggerPriority priority = TriggerPriority.Standard, bool isOutOfPlayTrigger = false)
        {
            GameController = gameController;
            Criteria = criteria;
            Response = response;
            TriggerTiming = timing;
            Source = source;
            TriggerPriority = priority;
            IsOutOfPlayTrigger = isOutOfPlayTrigger;
        }

        public IEnumerator RunTrigger(GameAction action)
        {
            // The cast throws unless the action is a T, so this relies on a prior type match such
            // as DoesMatchTypeAndCriteria.
            var TriggerCoroutine = Response((T)action);
            if (TriggerCoroutine != null)
            {
                GameController.ExhaustCoroutine(TriggerCoroutine);
                yield return GameController.StartCoroutine(TriggerCoroutine);
            }
            else
            {
                // A response returning null is not treated as a failure of the action; it is only
                // logged.
                Log.Error($"Trigger.ActionPerformed: Response IEnumerator is null for action {action} (Trigger: {ToString()})");
            }
        }

        public bool DoesMatchTypeAndCriteria(GameAction action)
        {
            // The criteria are evaluated only after the type check passes, so they never receive
            // an action of another type.
            var matchesCriteria = action is T;
            if (matchesCriteria)
                matchesCriteria &= Criteria((T)action);

            return matchesCriteria;
        }

        public override string ToString()
        {
            return $"[{SourceString}] {ActionType.Name} => {SourceString}";
        }
    }
}
