/*
 * Wraps breach models in BreachController instances tied to one GameController.
 */
using System.Collections.Generic;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class BreachControllerFactory
    {
        public static IEnumerable<BreachController> CreateInstances(GameController gameController, IEnumerable<Breach> breaches)
        {
            // Built eagerly as a list, one controller per breach in input order. An empty input
            // yields an empty list.
            var controllers = new List<BreachController>();
            foreach (var breach in breaches)
            {
                controllers.Add(CreateInstance(gameController, breach));
            }
            return controllers;
        }

        public static BreachController CreateInstance(GameController gameController, Breach breach)
        {
            return new BreachController(gameController, breach);
        }
    }
}
