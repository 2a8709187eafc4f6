/*
 * Builds a state controller for each state by reflection. The class is named
 * "<StateType>StateController" in the controller namespace. There is no fallback class, so an
 * unresolvable state returns null after a warning or an error is logged. CreateInstances keeps
 * those nulls in place and preserves the input order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class StateControllerFactory
    {
		public static IEnumerable<StateController> CreateInstances(GameController gameController, IEnumerable<State> states)
		{
            List<StateController> stateControllers = new List<StateController>();
            foreach (State state in states)
            {
                stateControllers.Add(StateControllerFactory.CreateInstance(gameController, state));
            }
		    return stateControllers;
        }

		public static StateController CreateInstance(GameController gameController, State state)
        {
            StateController stateController = null;

            if (state != null)
            {
                // For example, StateType Main becomes
                // "Handelabra.AeonsEnd.Engine.Controller.MainStateController".
                string stateControllerTypeName = string.Format("Handelabra.AeonsEnd.Engine.Controller.{0}StateController", state.StateType);
                try
                {
                    Type type = Type.GetType(stateControllerTypeName);
                    if (type != null)
                    {
                        // The class needs a constructor that accepts (GameController, State).
                        // Exceptions from the lookup or the constructor are caught below and
                        // logged with the state and the message.
                        var stateControllerObject = Activator.CreateInstance(type, gameController, state);
                        // An object that is not a StateController is dropped without a log entry,
                        // and the method returns null.
                        if (stateControllerObject != null && stateControllerObject is StateController)
                        {
                            stateController = (StateController)stateControllerObject;
                        }
                    }
                    else
                    {
                        Log.Warning(string.Format("StateControllerFactory.CreateInstance(): No class exists for {0} StateController.", state.StateType));
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(string.Format("Could not load StateController for {0}. Message: {1}", state, ex.Message));
                }
            }
            else
            {
                Log.Error("Could not create a StateController because the State object was null!");
            }

            // The result is null when the state is null, no class matches, the object has the
            // wrong type, or construction throws.
            return stateController;
        }
    }
}
