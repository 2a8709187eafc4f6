/*
 * Holds one player card's data from JSON: type, cost, optional aether, damage and durability, the
 * number of breaches it needs, and its effect and cast texts.
 */
using System.Collections.Generic;
using Boomlagoon.JSON;

namespace Handelabra.AeonsEnd.Engine.Model.Definitions {
    public class PlayerCardDefinition : CardDefinition {
        #region Properties
        public override string JSONFilename { get { return "PlayerCardList"; } }
        public override string JSONBaseObjectName { get { return "cards"; } }

        public PlayerCardType PlayerCardType { get; private set; }
        public int Cost { get; private set; }
        public int? Aether { get; private set; }
        public int? Damage { get; private set; }
        public int? Durability { get; private set; }
        public int? NumberOfBreachesRequired { get; private set; }
        public string EffectFootnote { get; private set; }
        public IEnumerable<string> CastEffectBody { get; private set; }
        public string CastEffectFootnote { get; private set; }
        public IEnumerable<string> ShortCastEffectBody { get; private set; }
        #endregion Properties

        public PlayerCardDefinition() : base() {

        }

        #region Load JSON
        public override void LoadJSON(JSONObject jsonObject) {
            base.LoadJSON(jsonObject);
            this.PlayerCardType = this.GetEnum<PlayerCardType>(jsonObject, "type", false).Value;
            // Type and cost go through .Value, so a null from the helper throws
            // InvalidOperationException. Aether, damage and durability stay nullable.
            this.Cost = GetInteger(jsonObject, "cost", false).Value;
            this.Aether = GetInteger(jsonObject, "aether", true);
            this.Damage = GetInteger(jsonObject, "damage", true);
            this.Durability = GetInteger(jsonObject, "durability", true);
            int? defaultNumberOfBreachesRequired = null;
            // Only spells get a default of one breach. A spell without the key gets 1, a spell
            // with 2 keeps 2, and any other type without the key gets null.
            if(this.PlayerCardType == PlayerCardType.Spell) {
                defaultNumberOfBreachesRequired = 1;
            }
            this.NumberOfBreachesRequired = GetInteger(jsonObject, "numberOfBreachesRequired", true, defaultNumberOfBreachesRequired);
            this.EffectFootnote = GetString(jsonObject, "effectFootnote");
            // Cast text is read as a full body and a separate short body, plus its own footnote
            // distinct from EffectFootnote.
            this.CastEffectBody = GetArrayStr(jsonObject, "castEffectBody");
            this.CastEffectFootnote = GetString(jsonObject, "castEffectFootnote");
            this.ShortCastEffectBody = GetArrayStr(jsonObject, "shortCastEffectBody");
        }
        #endregion Load JSON
    }
}
