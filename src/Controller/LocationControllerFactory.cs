/*
 * Wraps location models in controllers. A breach gets a VortexBreachController when its identifier
 * contains "Vortex" and a BreachController otherwise. Any other location gets a plain
 * LocationController. CreateInstances maps each location in order, and a null location adds a
 * logged error and a null entry to the list.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public static class LocationControllerFactory
    {
        public static IEnumerable<LocationController> CreateInstances(GameController gameController, IEnumerable<Model.Location> locations)
        {
            List<LocationController> locationControllers = new List<LocationController>();
            foreach (Model.Location location in locations)
            {
                locationControllers.Add(LocationControllerFactory.CreateInstance(gameController, location));
            }
            return locationControllers;
        }

        public static LocationController CreateInstance(GameController gameController, Model.Location location)
        {
            if (location != null)
            {
                if (location.IsBreach)
                {
                    // The substring test is case-sensitive. For example, "VortexBreach" matches,
                    // but "vortexBreach" does not.
                    if (location.Identifier.Contains("Vortex"))
                    {
                        // The cast assumes that a location with IsBreach set is a Breach model;
                        // any other type throws InvalidCastException.
                        return new VortexBreachController(gameController, (Breach)location);
                    }
                    else
                    {
                        return new BreachController(gameController, (Breach)location);
                    }
                }
                else
                {
                    return new LocationController(gameController, location);
                }
            }
            else
            {
                Log.Error("LocationControllerFactory.CreateInstance was called but location is null.");
            }
            // This is only reached when the location is null, after the error is logged.
            return null;
        }
    }
}
