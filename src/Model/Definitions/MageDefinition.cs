/*
 * Holds one mage's data read from JSON: titles, starting hand and deck cards, ability text, timing
 * and required charges, an optional mage-specific location, and the breach setup. LoadJSON fills
 * the base fields first. It then reads each breach entry into both an ordered list of
 * BreachDefinitions and a rotation map keyed by breach identifier, which
 * GetInitialRotationOfBreach reads back.
 */
using System.Collections.Generic;
using Boomlagoon.JSON;

namespace Handelabra.AeonsEnd.Engine.Model.Definitions {
    public class MageDefinition : TurnTakerDefinition {
        private List<BreachDefinition> _breachDefinitions;

        #region Properties
        public override string JSONFilename { get { return "MageList"; } }
        public override string JSONBaseObjectName { get { return "mages"; } }

        public string Title { get; private set; }
        public string Subtitle { get; private set; }

        public IEnumerable<PlayerCardDefinition> StartingHandDefinitions { get; private set; }
        public IEnumerable<PlayerCardDefinition> StartingDeckDefinitions { get; private set; }

        public string AbilityTitle { get; private set; }
        public IEnumerable<string> AbilityBody { get; private set; }
        public string AbilityFootnote { get; private set; }
        public AbilityTiming AbilityTiming { get; private set; }
        public int AbilityRequiredCharges { get; private set; }

        public Dictionary<string, int?> _initialRotations { get; private set; }
        public IEnumerable<BreachDefinition> BreachDefinitions { get { return _breachDefinitions; } }

        public string MageSpecificLocationIdentifier { get; private set; }
        public string MageSpecificLocationTitle { get; private set; }
        public LocationType? MageSpecificLocationType { get; private set; }
        #endregion Properties

        public MageDefinition() : base() {

        }

        #region Load JSON
        public override void LoadJSON(JSONObject jsonObject) {
            base.LoadJSON(jsonObject);
            this.Title = GetString(jsonObject, "title", false);
            this.Subtitle = GetString(jsonObject, "subtitle", false);

            this.StartingHandDefinitions = this.GetArrayDefinitionByIdentifier<PlayerCardDefinition>(jsonObject, "startingHandIdentifiers");
            this.StartingDeckDefinitions = this.GetArrayDefinitionByIdentifier<PlayerCardDefinition>(jsonObject, "startingDeckIdentifiers");

            this.AbilityTitle = GetString(jsonObject, "abilityTitle", false);
            this.AbilityBody = GetArrayStr(jsonObject, "abilityBody", false);
            this.AbilityFootnote = GetString(jsonObject, "abilityFootnote");
            // GetEnum and GetInteger return nullables here, so .Value throws
            // InvalidOperationException on a null result instead of leaving timing or required
            // charges unset.
            this.AbilityTiming = this.GetEnum<AbilityTiming>(jsonObject, "abilityTiming", false).Value;
            this.AbilityRequiredCharges = GetInteger(jsonObject, "abilityRequiredCharges", false).Value;

            this.MageSpecificLocationIdentifier = GetString(jsonObject, "mageSpecificLocationIdentifier");
            this.MageSpecificLocationTitle = GetString(jsonObject, "mageSpecificLocationTitle");
            // No .Value is taken for the location type, so a null result is kept.
            this.MageSpecificLocationType = this.GetEnum<LocationType>(jsonObject, "mageSpecificLocationType", true);

            this._breachDefinitions = new List<BreachDefinition>();
            var jsonArray = this.GetArray(jsonObject, "breachSetup", false);
            this._initialRotations = new Dictionary<string, int?>();
            foreach (var b in jsonArray) {
                var breachObject = b.Obj;
                string breachIdentifier = GetString(breachObject, "breachIdentifier", false);
                // Rotation may be null. Dictionary.Add throws ArgumentException if the same breach
                // identifier appears twice in breachSetup.
                int? initialRotation = GetInteger(breachObject, "rotation", true);
                this._initialRotations.Add(breachIdentifier, initialRotation);
                // Breach definitions are loaded through BaseDefinition directly, not
                // DefinitionCache, and appended in array order, so the list order matches
                // breachSetup.
                var breachDefinition = BaseDefinition.FindDefinitionByIdentifier<BreachDefinition>(breachIdentifier);
                this._breachDefinitions.Add(breachDefinition);
            }
        }
        #endregion Load JSON

        public int? GetInitialRotationOfBreach(string identifier) {
            // The indexer throws KeyNotFoundException for an identifier not listed in breachSetup.
            // A listed breach without a rotation returns null.
            return this._initialRotations[identifier];
        }
    }
}
