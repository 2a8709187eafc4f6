/*
 * Keeps loaded definitions in one static, process-wide map, keyed first by definition type and
 * then by identifier. FindDefinitionByIdentifier serves hits from the map and, on a miss, loads
 * through BaseDefinition, storing only non-null results. The typed getters and GetSpellDefinitions
 * are thin wrappers over it, and AddDefinition lets loaders seed the map directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Boomlagoon.JSON;

namespace Handelabra.AeonsEnd.Engine.Model.Definitions {
    public class DefinitionCache {
        /// <summary>
        /// Inner dictionaries are created lazily by GetSubcache, one per generic type argument.
        /// </summary>
        private static Dictionary<Type, Dictionary<string, BaseDefinition>> _cache = new Dictionary<Type, Dictionary<string, BaseDefinition>>();

        #region Public Static Methods
        public static T FindDefinitionByIdentifier<T>(string identifier) where T : BaseDefinition, new() {
            if(identifier == null) {
                Log.Error("DefinitionCache.FindDefinitionByIdentifier() was called with a null identifier!");
                // A null identifier is logged and answered with null instead of being used as a
                // dictionary key, which would throw.
                return null;
            } else {
                var subCache = GetSubcache<T>();
                if(subCache != null && subCache.ContainsKey(identifier)) { // speed up processing by looking if we have a record already
                    return subCache[identifier] as T;
                } else { // otherwise create , add a record and return the def from the file
                    var definition = BaseDefinition.FindDefinitionByIdentifier<T>(identifier);
                    if(definition != null) {
                        // Failed loads are not cached, so an unknown identifier is looked up again
                        // on every call.
                        subCache.Add(identifier, definition);
                    }

                    return definition;
                }
            }
        }

        public static MageDefinition GetMageDefinition(string identifier) {
            return FindDefinitionByIdentifier<MageDefinition>(identifier);
        }

        public static BreachDefinition GetBreachDefinition(string identifier) {
            return FindDefinitionByIdentifier<BreachDefinition>(identifier);
        }

        public static NemesisCardDefinition GetNemesisCardDefinition(string identifier) {
            return FindDefinitionByIdentifier<NemesisCardDefinition>(identifier);
        }

        public static NemesisDefinition GetNemesisDefinition(string identifier) {
            return FindDefinitionByIdentifier<NemesisDefinition>(identifier);
        }

        public static PlayerCardDefinition GetPlayerCardDefinition(string identifier) {
            return FindDefinitionByIdentifier<PlayerCardDefinition>(identifier);
        }

        public static List<PlayerCardDefinition> GetSpellDefinitions(System.Func<string, bool> spellCriteria = null) {
            List<PlayerCardDefinition> definitionList = new List<PlayerCardDefinition>();
            foreach(string id in Constants.AllNonUniqueSpellIdentifiers) {
                // The filter sees only the identifier, so rejected spells are never loaded.
                // Results keep the order of Constants.AllNonUniqueSpellIdentifiers and silently
                // drop identifiers that fail to load.
                if(spellCriteria == null || spellCriteria(id)) {
                    PlayerCardDefinition pcd = FindDefinitionByIdentifier<PlayerCardDefinition>(id);
                    if(pcd != null) {
                        definitionList.Add(pcd);
                    }
                }
            }
            return definitionList;
        }

        public static MarketSetupDefinition GetMarketSetupDefinition(string identifier) {
            return FindDefinitionByIdentifier<MarketSetupDefinition>(identifier);
        }
        #endregion Public Static Methods

        #region Support Methods
        public static Dictionary<string, BaseDefinition> GetSubcache<T>() where T : BaseDefinition {
            // Keyed by typeof(T), the generic argument rather than the runtime type, so a
            // definition added as NemesisCardDefinition is found only through lookups with that
            // same type argument.
            if(!_cache.ContainsKey(typeof(T))) {
                _cache.Add(typeof(T), new Dictionary<string, BaseDefinition>());
            }
            var typeCache = _cache[typeof(T)];
            return typeCache;
        }

        public static void AddDefinition<T>(T definition) where T : BaseDefinition {
            var subCache = GetSubcache<T>();
            string id = definition.Identifier;
            // The indexer replaces any entry with the same identifier, unlike the Add in
            // FindDefinitionByIdentifier, so a later AddDefinition wins.
            subCache[id] = definition;
        }
        #endregion Support Methods
    }
}
