/*
 * Creates a controller for each turn taker. For a nemesis or a mage, a class named from the
 * identifier plus "NemesisController" or "MageController" is tried by reflection. If that fails,
 * it falls back to a plain MageController, NemesisController, or TurnTakerController. A turn taker
 * with a null identifier gets a logged error and a null result. CreateInstances maps each turn
 * taker in input order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public static class TurnTakerControllerFactory
    {
        public static IEnumerable<TurnTakerController> CreateInstances(GameController gameController, IEnumerable<TurnTaker> turnTakers)
        {
            List<TurnTakerController> turnTakerControllers = new List<TurnTakerController>();
            foreach (TurnTaker turnTaker in turnTakers)
            {
                turnTakerControllers.Add(TurnTakerControllerFactory.CreateInstance(gameController, turnTaker));
            }
            return turnTakerControllers;
        }

        public static TurnTakerController CreateInstance(GameController gameController, TurnTaker turnTaker)
        {
            TurnTakerController turnTakerController = null;
            string turnTakerControllerTypeName = null;

            if (turnTaker.Identifier != null)
            {
                // Nemesis is tested first, so a turn taker flagged as both gets a nemesis class
                // name. For example, mage "Foo" becomes
                // "Handelabra.AeonsEnd.Engine.Controller.FooMageController".
                if (turnTaker.IsNemesis)
                {
                    turnTakerControllerTypeName = "Handelabra.AeonsEnd.Engine.Controller." + turnTaker.Identifier + "NemesisController";
                }
                else if (turnTaker.IsMage)
                {
                    turnTakerControllerTypeName = "Handelabra.AeonsEnd.Engine.Controller." + turnTaker.Identifier + "MageController";
                }

                // A turn taker that is neither a nemesis nor a mage skips reflection and gets the
                // base controller below.
                if (turnTakerControllerTypeName != null)
                {
                    try
                    {
                        Type type = Type.GetType(turnTakerControllerTypeName);
                        if (type != null)
                        {
                            // The class needs a constructor that accepts (GameController,
                            // TurnTaker). If construction throws, the catch logs the error and the
                            // fallback runs.
                            var turnTakerControllerObject = Activator.CreateInstance(type, gameController, turnTaker);
                            if (turnTakerControllerObject != null && turnTakerControllerObject is TurnTakerController)
                            {
                                turnTakerController = (TurnTakerController)turnTakerControllerObject;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Log.Error(e.Message);
                    }
                }

                if (turnTakerController == null)
                {
                    // The fallback tests mage first, which is the opposite order from the name
                    // lookup. A turn taker flagged as both is looked up under a nemesis name but
                    // falls back to a MageController.
                    if (turnTaker.IsMage)
                    {
                        turnTakerController = new MageController(gameController, (turnTaker as Mage));
                    }
                    else if (turnTaker.IsNemesis)
                    {
                        turnTakerController = new NemesisController(gameController, (turnTaker as Nemesis));
                    }
                    else
                    {
                        turnTakerController = new TurnTakerController(gameController, turnTaker);
                    }
                }
            }
            else
            {
                // The error is logged and null is returned. CreateInstances puts that null in the
                // list in this turn taker's place.
                Log.Error("TurnTakerControllerFactory.CreateInstance() was passed a TurnTaker without an Identifier!");
            }

            return turnTakerController;
        }
    }
}
