/*
 * Holds one nemesis card's data from JSON: the owning nemesis identifier, tier, card type,
 * optional max life and initial power count, and full and short text for its immediate, discard,
 * power and persistent effects. It can be built empty or straight from a JSON object, as
 * NemesisDefinition does for the cards it registers itself.
 */
using System;
using System.Collections.Generic;
using Boomlagoon.JSON;

namespace Handelabra.AeonsEnd.Engine.Model.Definitions {
    public class NemesisCardDefinition : CardDefinition {
        #region Properties
        public override string JSONFilename { get { return "NemesisCardList"; } }
        public override string JSONBaseObjectName { get { return "cards"; } }

        public string NemesisIdentifier { get; private set; }

        public int Tier { get; private set; }
        public NemesisCardType Type { get; private set; }
        public int? MaxLife { get; private set; }
        public IEnumerable<string> ImmediatelyEffectBody { get; private set; }
        public IEnumerable<string> ShortImmediatelyEffectBody { get; private set; }
        public IEnumerable<string> ToDiscardEffectBody { get; private set; }
        public IEnumerable<string> ShortToDiscardEffectBody { get; private set; }
        public IEnumerable<string> PowerEffectBody { get; private set; }
        public IEnumerable<string> ShortPowerEffectBody { get; private set; }
        public IEnumerable<string> PersistentEffectBody { get; private set; }
        public IEnumerable<string> ShortPersistentEffectBody { get; private set; }
        public int? InitialPowerCount { get; private set; }
        #endregion Properties

        public NemesisCardDefinition() : base() {

        }

        public NemesisCardDefinition(JSONObject json) : base(json) {
        }

        #region Load JSON
        public override void LoadJSON(JSONObject jsonObject) {
            base.LoadJSON(jsonObject);
            // NemesisIdentifier is read as a plain string and is not checked against any loaded
            // NemesisDefinition here.
            this.NemesisIdentifier = GetString(jsonObject, "nemesisIdentifier");
            // Tier and type go through .Value, so a null from the helper throws
            // InvalidOperationException. MaxLife and InitialPowerCount stay null when the helper
            // returns null.
            this.Tier = GetInteger(jsonObject, "tier", false).Value;
            this.Type = this.GetEnum<NemesisCardType>(jsonObject, "type", false).Value;
            this.MaxLife = GetInteger(jsonObject, "maxLife", true);
            // Each effect has a full body and a short body read from separate keys, and either can
            // be set without the other.
            this.ImmediatelyEffectBody = GetArrayStr(jsonObject, "immediatelyEffectBody");
            this.ShortImmediatelyEffectBody = GetArrayStr(jsonObject, "shortImmediatelyEffectBody");
            this.ToDiscardEffectBody = GetArrayStr(jsonObject, "toDiscardEffectBody");
            this.ShortToDiscardEffectBody = GetArrayStr(jsonObject, "shortToDiscardEffectBody");
            this.PowerEffectBody = GetArrayStr(jsonObject, "powerEffectBody");
            this.ShortPowerEffectBody = GetArrayStr(jsonObject, "shortPowerEffectBody");
            this.PersistentEffectBody = GetArrayStr(jsonObject, "persistentEffectBody");
            this.ShortPersistentEffectBody = GetArrayStr(jsonObject, "shortPersistentEffectBody");
            this.InitialPowerCount = GetInteger(jsonObject, "initialPowerCount");
        }
        #endregion Load JSON
    }
}
