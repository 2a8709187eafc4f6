using System.Collections.Generic;
using System.Linq;
using System.Text;
using Boomlagoon.JSON;
using Handelabra.AeonsEnd.Engine.Model;
using Handelabra.AeonsEnd.Engine.Model.Definitions;

namespace Handelabra.AeonsEnd.Engine.Model
{
    namespace Definitions
    {
        /// <summary>
        /// Base card definition.
        /// Common properties and methods for all card types.
        /// </summary>
        public abstract class CardDefinition : BaseDefinition
        {
            /// <summary>
            /// The title of this card.
            /// If this is a variant, the title is the card's name and does not include the variant text.
            /// To work around this, check IsVariant.
            /// </summary>
            public string Title { get; private set; }

            /// <summary>
            /// The body of this card's rules text.
            /// </summary>
            /// 
            public IEnumerable<string> EffectBody { get; private set; }

            /// <summary>
            /// The body of this card's short rules text when exapnded.
            /// </summary>
            /// 
            public IEnumerable<string> ShortEffectBody { get; private set; }

            /// <summary>
            /// The body of this card's flavor text.
            /// </summary>
            public string FlavorBody { get; private set; }

            public string FlavorQuoteIdentifier { get; private set; }

            public string FlavorQuoteSpeaker { get; private set; }

            public string FlavorQuoteBody { get; private set; }
            

            /// <summary>
            /// Base definition constructor.
            /// </summary>
            public CardDefinition()
            {
            }

            /// <summary>
            /// Base definition constructor with json data provided.
            /// </summary>
            public CardDefinition(JSONObject json): base(json)
            {
            }

            /// <summary>
            /// Fill in this object's info from the provided json object.
            /// </summary>
            public override void LoadJSON(JSONObject jsonObject)
            {
                //// Title
                Title = GetString(jsonObject, "title", false);

                //// Effect body
                EffectBody = this.GetArrayStr(jsonObject, "effectBody", true);

                //// Short effect body
                ShortEffectBody = this.GetArrayStr(jsonObject, "shortEffectBody", true);

                //// Flavor body
                FlavorBody = GetString(jsonObject, "flavorBody", true);

                //// Flavor quote
                JSONObject flavorQuoteObject = this.GetObject(jsonObject, "flavorQuote", isOptional: true);
                // The flavour quote is optional; when absent, all three quote properties stay
                // null.
                if (flavorQuoteObject != null)
                {
                    // These read through the library directly, so unlike GetString they skip the
                    // escaped-quote replacement.
                    FlavorQuoteIdentifier = flavorQuoteObject.GetString("identifier");
                    FlavorQuoteSpeaker = flavorQuoteObject.GetString("speaker");
                    FlavorQuoteBody = flavorQuoteObject.GetString("body");
                }
            }
        }
    }
}
