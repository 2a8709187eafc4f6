/*
 * Holds one nemesis's data: titles, difficulty, rule texts, token title, location type, its card
 * deck and an optional nemesis-specific deck. LoadJSON reads the fields after the base ones and
 * builds the deck from the nemesisDeck array. It reads the optional specific deck into a separate
 * list, then builds every entry of the NemesisCardDefinition JSON array, registers each in
 * DefinitionCache and appends them to the deck. NemesisCardDefinitions merges the deck and the
 * specific deck.
 */
using System.Collections.Generic;
using System.Linq;
using Boomlagoon.JSON;

namespace Handelabra.AeonsEnd.Engine.Model.Definitions {
    public class NemesisDefinition : TurnTakerDefinition {
        #region Properties
        /// <summary>
        /// The filename is built from this definition's Identifier, so each nemesis names its own
        /// file, unlike the fixed names used by the mage and card lists.
        /// </summary>
        public override string JSONFilename { get { return "Nemesis" + this.Identifier; } }
        public override string JSONBaseObjectName { get { return "nemeses"; } }

        public string Title { get; private set; }
        public int DifficultyLevel { get; private set; }
        public IEnumerable<string> UnleashBody { get; private set; }
        public IEnumerable<string> IncreasedDifficultyBody { get; private set; }
        public string IncreasedDifficultyContext { get; private set; }
        public IEnumerable<string> SetupBody { get; private set; }
        public string NemesisSpecificBoardTitle { get; private set; }
        public IEnumerable<string> NemesisSpecificBoardBody { get; private set; }
        public IEnumerable<NemesisCardDefinition> NemesisDeckDefinitions { get; private set; }
        public string NemesisSpecificDeckTitle { get; private set; }
        public string NemesisSpecificDeckIdentifier { get; private set; }
        public string NemesisTokenTitle { get; private set; }
        public LocationType NemesisSpecificLocationType { get; private set; }
        public IEnumerable<NemesisCardDefinition> NemesisSpecificDeckCardDefinitions { get; private set; }
        public IEnumerable<NemesisCardDefinition> NemesisCardDefinitions {
            get {
                if(NemesisSpecificDeckCardDefinitions == null) {
                    return NemesisDeckDefinitions;
                } else {
                    // Union drops duplicates by default equality. When there is no specific deck,
                    // the main deck is returned as is.
                    return NemesisDeckDefinitions.Union(NemesisSpecificDeckCardDefinitions);
                }
            }
        }
        #endregion Properties

        public NemesisDefinition() : base() {

        }

        #region Load JSON
        public override void LoadJSON(JSONObject jsonObject) {
            base.LoadJSON(jsonObject);
            this.Title = GetString(jsonObject, "title", false);
            this.DifficultyLevel = GetInteger(jsonObject, "difficultyLevel", false).Value;
            this.UnleashBody = GetArrayStr(jsonObject, "unleashBody", false);
            this.IncreasedDifficultyBody = GetArrayStr(jsonObject, "increasedDifficultyBody", false);
            this.IncreasedDifficultyContext = GetString(jsonObject, "increasedDifficultyContext");
            this.SetupBody = GetArrayStr(jsonObject, "setupBody", false);
            this.NemesisSpecificBoardTitle = GetString(jsonObject, "nemesisSpecificBoardTitle");
            this.NemesisSpecificBoardBody = GetArrayStr(jsonObject, "nemesisSpecificBoardBody");
            this.NemesisTokenTitle = GetString(jsonObject, "tokenTitle", false);
            // LocationType.Deck is passed as the default value for this lookup before .Value is
            // taken.
            this.NemesisSpecificLocationType = this.GetEnum<LocationType>(jsonObject, "nemesisSpecificLocationType", true, LocationType.Deck).Value;
            
            List<NemesisCardDefinition> defList = new List<NemesisCardDefinition>(CreateArrayDefinition<NemesisCardDefinition>(jsonObject, "nemesisDeck"));
            
            JSONObject nemesisSpecificDeckObject = GetObject(jsonObject, "nemesisSpecificDeck", true);
            // The specific deck is optional; when it is absent, its title, identifier and cards
            // stay null. Its cards are kept out of defList, so they appear in
            // NemesisCardDefinitions but not in NemesisDeckDefinitions.
            if(nemesisSpecificDeckObject != null) {
                this.NemesisSpecificDeckTitle = GetString(nemesisSpecificDeckObject, "title", false);
                this.NemesisSpecificDeckIdentifier = GetString(nemesisSpecificDeckObject, "identifier", false);
                this.NemesisSpecificDeckCardDefinitions = CreateArrayDefinition<NemesisCardDefinition>(nemesisSpecificDeckObject, "cards");
            }
            var actualJsonArray = GetJsonArrayOfDefinitions<NemesisCardDefinition>();

            var specificDefs = new List<NemesisCardDefinition>();
            foreach(var v in actualJsonArray) {
                var jo = v.Obj;
                NemesisCardDefinition def = new NemesisCardDefinition(jo);
                // AddDefinition overwrites any cached card with the same identifier, so later
                // lookups by that identifier return this instance.
                DefinitionCache.AddDefinition<NemesisCardDefinition>(def);
                specificDefs.Add(def);
            }
            // These cards follow the nemesisDeck entries, so the deck order is the array order of
            // nemesisDeck and then of this array.
            defList.AddRange(specificDefs);
            NemesisDeckDefinitions = defList;
        }
        #endregion Load JSON
    }
}
