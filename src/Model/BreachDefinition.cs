/*
 * Reads one breach entry of the "breaches" array in the BreachList resource into typed properties,
 * using the JSON helpers of BaseDefinition. LoadJSON requires title, shortTitle and number, which
 * throw when missing, and reads the rotations array and adjustDamage only when present.
 */
using Boomlagoon.JSON;
using System.Collections.Generic;

namespace Handelabra.AeonsEnd.Engine.Model
{
    namespace Definitions
    {
        public class BreachDefinition : BaseDefinition
        {
            public override string JSONFilename { get { return "BreachList"; ; } }
            public override string JSONBaseObjectName { get { return "breaches"; } }


            public string Title { get; private set; }
            public string ShortTitle { get; private set; }
            public int Number { get; private set; }
            public IEnumerable<Rotation> Rotations {get; private set;}

            /// <summary>
            /// The rotation of a breach provided determines how much damage (if any) the breach shows.
            /// </summary>
            public int? AdjustDamage { get; private set; }
            
            public BreachDefinition() : base()
            {
            }

            public override void LoadJSON(JSONObject jsonObject)
            {
                Title = GetString(jsonObject, "title", false);
                ShortTitle = GetString(jsonObject, "shortTitle", false);
                // GetInteger throws when "number" is missing, so .Value is only reached once a
                // number was read.
                Number = this.GetInteger(jsonObject, "number", false).Value;
                JSONArray jRotationArray = this.GetArray(jsonObject, "rotations");

                // Without a "rotations" key, Rotations stays null rather than an empty list.
                if (jRotationArray != null)
                {
                    List<Rotation> rotationsList = new List<Rotation>();
                    foreach (JSONValue jValue in jRotationArray)
                    {
                        JSONObject j = jValue.Obj;
                        // Either cost may be absent per rotation and is passed to Rotation as
                        // null.
                        int? openCost = this.GetInteger(j, "openCost", isOptional: true);
                        int? focusCost = this.GetInteger(j, "focusCost", isOptional: true);
                        rotationsList.Add(new Rotation(openCost, focusCost));
                    }
                    Rotations = rotationsList;
                }

                // Stays null when "adjustDamage" is absent.
                AdjustDamage = this.GetInteger(jsonObject, "adjustDamage", isOptional: true);
            }

        }
    }
}
