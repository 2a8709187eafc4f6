using Boomlagoon.JSON;
using Handelabra.AeonsEnd.Engine.Model;
using Handelabra.AeonsEnd.Engine.Model.Definitions;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.AeonsEnd.Engine.Model
{
    namespace Definitions
    {
        /// <summary>
        /// Base turn taker definition.
        /// Allows creating a specific turn taker definition from the standardized turn taker json format.
        /// </summary>
        public abstract class TurnTakerDefinition : BaseDefinition
        {
            /// <summary>
            /// The starting life for the turn taker being defined.
            /// Mages use this for their starting life.
            /// Nemeses use this for their starting health.
            /// </summary>
            public int MaxLife { get; private set; }

            /// <summary>
            /// The body of the story print on the back of the character or nemesis card
            /// </summary>
            /// 
            public List<string> StoryBody { get; private set; }

            /// <summary>
            /// Null when the key is absent, unlike StoryBody, whose absence throws.
            /// </summary>
            public IEnumerable<string> AdditionalRulesBody { get; private set; }


            /// <summary>
            /// Base definition constructor.
            /// </summary>
            public TurnTakerDefinition()
            {
            }

            /// <summary>
            /// Fill in this object's info from the provided json object.
            /// </summary>
            public override void LoadJSON(JSONObject jsonObject)
            {
                //// identifier
                Identifier = GetString(jsonObject, "identifier", false);

                //// life
                MaxLife = this.GetInteger(jsonObject, "maxLife", isOptional: false).Value;

                //// story body
                StoryBody = this.GetArrayStr(jsonObject, "storyBody", isOptional: false).ToList();

                // additional rules body
                AdditionalRulesBody = this.GetArrayStr(jsonObject, "additionalRulesBody", true);
            }
        }
    }
}
