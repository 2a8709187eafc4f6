/*
 * Describes a market layout as a title plus an ordered list of slots, each naming a player card
 * type and optional cost bounds read from JSON.
 */
using System.Collections.Generic;
using Boomlagoon.JSON;

namespace Handelabra.AeonsEnd.Engine.Model.Definitions {
    public class MarketSetupDefinition : BaseDefinition {
        #region Nested Classes
        public class Slot {
            public PlayerCardType CardType;
            /// <summary>
            /// Either bound may be null, as passed from LoadJSON.
            /// </summary>
            public int? MaximumCost;
            public int? MinimumCost;

            public Slot(PlayerCardType type, int? max, int? min) {
                this.CardType = type;
                this.MaximumCost = max;
                this.MinimumCost = min;
            }
        }
        #endregion Nested Classes

        #region Properties
        public override string JSONFilename { get { return "MarketSetupList"; } }
        public override string JSONBaseObjectName { get { return "setups"; } }
        public string Title { get; private set; }
        public IEnumerable<Slot> Slots { get; private set; }
        #endregion Properties

        public MarketSetupDefinition() : base() {

        }

        #region Load JSON
        public override void LoadJSON(JSONObject jsonObject) {
            this.Title = GetString(jsonObject, "title", false);
            // When no slots array is returned, Slots is left null rather than empty, so callers
            // must check it.
            var jsonArray = GetArray(jsonObject, "slots");
            if(jsonArray != null) {
                List<Slot> slots = new List<Slot>();
                foreach(var v in jsonArray) {
                    var jo = v.Obj;
                    // Type is required for each slot: .Value throws if the enum lookup returns
                    // null, while min and max stay nullable. Slots keep the JSON array order.
                    var type = this.GetEnum<PlayerCardType>(jo, "type", false).Value;
                    var maximumCost = GetInteger(jo, "max");
                    var minimumCost = GetInteger(jo, "min");
                    slots.Add(new Slot(type, maximumCost, minimumCost));
                }
                this.Slots = slots;
            }
        }
        #endregion Load JSON
    }
}
