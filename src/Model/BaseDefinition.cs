using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Boomlagoon.JSON;

namespace Handelabra.AeonsEnd.Engine.Model
{
    namespace Definitions
    {
        /// <summary>
        /// Each base definition extends may extend BaseDefinition to collect and organize info about a specfic type of card.
        /// This class allows pulling info for various definitions from json files.
        /// </summary>
        public abstract class BaseDefinition
        {

            //// These properties need to be overriden by subclasses of BaseDefinition
            //// This currently violates single responsibility principle.
            //// Specifically, these properties configure where to read the json from files in the engine.
            public abstract string JSONFilename { get; }
            public abstract string JSONBaseObjectName { get; }

            /// <summary>
            /// Fill in this object's info from the provided json object.
            /// Subclasses of BaseDefinition will implement this differently depending on the information available.
            /// </summary>
            public abstract void LoadJSON(JSONObject jsonObject);

            /// <summary>
            /// Has this definition been fetched from json?
            /// </summary>
            public bool WasDefinitionFound { get; private set; }

            /// <summary>
            /// The definition of the card update this definition with every card.
            /// All instances of the information on the same card from different definitions are guaranteed to share the same identifier.
            /// </summary>
            public string Identifier { get; protected set; }

            /// <summary>
            /// The definition of the card's expansion.
            /// If this turn taker has no expansion provided in its definition, it is a base card for Aeon's End.
            /// Otherwise, it has a value like "BotCOath", "CiDC", "K", etc.
            /// </summary>
            public string ExpansionIdentifier { get; protected set; }

            /// <summary>
            /// Base definition constructor.
            /// </summary>
            public BaseDefinition()
            {
            }

            /// <summary>
            /// Base definition constructor with json data provided.
            /// </summary>
            public BaseDefinition(JSONObject jsonObject)
            {
                //// Set identifier first
                SetIdentifier(GetString(jsonObject, "identifier", false));
                // The identifier is set before LoadJSON so that error messages raised while
                // loading can already name the definition.
                LoadJSON(jsonObject);
            }

            /// <summary>
            /// Use this to set this identifier without loading json.
            /// </summary>
            public void SetIdentifier(string identifier)
            {
                Identifier = identifier;
            }

            /// <summary>
            /// Use this to lookup a definition by its identifier.
            /// </summary>
            public void LookupByIdentifier(string identifier, bool loadJSON = true)
            {
                //// Set identifier first
                SetIdentifier(identifier);

                if (loadJSON)
                {
                    // When loadJSON is false only the identifier is set and WasDefinitionFound
                    // stays false.
                    LoadByIdentifier(identifier);
                }
            }

            /// <summary>
            /// Try and load the json array associated with the file referred to by this string and the object name.
            /// </summary>
            public JSONArray LoadJSONArray()
            {
                // Each call reads and parses the whole embedded resource again; nothing is cached
                // here.
                return BaseDefinition.LoadJSONArray(JSONFilename, JSONBaseObjectName);
            }

            /// <summary>
            /// Looks up one definition of type T by identifier straight from its resource file;
            /// returns null when the type has no file mapping or no entry matches.
            /// </summary>
            public static T FindDefinitionByIdentifier<T>(string identifier) where T : BaseDefinition, new()
            {
                string filename = null;
                string baseObjectName = null;
                // Nemesis definitions live in one file per nemesis, so the identifier is needed to
                // pick the file name.
                GetFilenameAndBaseObjectName<T>(identifier, ref filename, ref baseObjectName);
                if (filename != null && baseObjectName != null)
                {
                    foreach (JSONValue jvalue in LoadJSONArray(filename, baseObjectName))
                    {
                        var jobj = jvalue.Obj;
                        var jobjIdentifier = GetString(jobj, "identifier");
                        // The first entry with a matching identifier wins; later duplicates are
                        // ignored.
                        if (jobjIdentifier == identifier)
                        {
                            // The identifier is set before LoadJSON, since subclass loading may
                            // use it in its messages.
                            T def = new T();
                            def.SetIdentifier(identifier);
                            def.LoadJSON(jobj);
                            return def;
                        }
                    }
                }
                else
                {
                    Log.Error(string.Format("Could not find filename/object for type {0}.", typeof(T)));
                }

                // Reached both on an unmapped type and on no match, but only the unmapped case is
                // logged.
                return default(T);
            }

            /// <summary>
            /// Any type not listed leaves both outputs unchanged, which the caller reads as having
            /// no mapping.
            /// </summary>
            public static void GetFilenameAndBaseObjectName<T>(string identifier, ref string filename, ref string baseObjectName)
            {
                Type t = typeof(T);

                if (t == typeof(BreachDefinition))
                {
                    filename = "BreachList";
                    baseObjectName = "breaches";
                }
                else if (t == typeof(MageDefinition))
                {
                    filename = "MageList";
                    baseObjectName = "mages";
                }
                else if (t == typeof(NemesisCardDefinition))
                {
                    filename = "NemesisCardList";
                    baseObjectName = "cards";
                }
                else if (t == typeof(NemesisDefinition))
                {
                    // For example identifier "X" maps to resource file "NemesisX".
                    filename = "Nemesis" + identifier;
                    baseObjectName = "nemeses";
                }
                else if (t == typeof(PlayerCardDefinition))
                {
                    filename = "PlayerCardList";
                    baseObjectName = "cards";
                }
                else if (t == typeof(MarketSetupDefinition))
                {
                    filename = "MarketSetupList";
                    baseObjectName = "setups";
                }
            }

            public static JSONArray LoadJSONArray(string filename, string baseObjectName)
            {
                var _assembly = Assembly.GetExecutingAssembly();
                // For example filename "MageList" becomes resource
                // "Handelabra.AeonsEnd.Engine.Definitions.MageList.txt"; the file must be built as
                // an embedded resource under that name.
                string resource = "Handelabra.AeonsEnd.Engine.Definitions." + filename + ".txt";
                Stream stream = _assembly.GetManifestResourceStream(resource);
                if (stream != null)
                {
                    string jsonString = null;
                    using (StreamReader reader = new StreamReader(stream))
                    {
                        jsonString = reader.ReadToEnd();
                    }

                    if (jsonString != null)
                    {
                        // Returns null, not an exception, when the parsed root lacks the base
                        // object key.
                        return BaseDefinition.GetArray(JSONObject.Parse(jsonString), baseObjectName);
                    }
                    else
                    {
                        throw new Exception("LoadJSONArray() Could not load JSON from resource for FileName: " + filename);
                    }
                }
                else
                {
                    throw new Exception("LoadJSONArray() Could not load resource named: " + resource + ". Did you set the Build Action to EmbeddedResource?");
                }
            }

            /// <summary>
            /// Fill in this object's info by loading the provided json file and finding the object specified by the provided identifier.
            /// </summary>
            public void LoadByIdentifier(string identifier)
            {
                JSONArray jarray = LoadJSONArray(JSONFilename, JSONBaseObjectName);

                // Only a missing resource throws inside LoadJSONArray; a missing base key arrives
                // here as null.
                if (jarray != null)
                {
                    foreach (JSONValue jvalue in jarray)
                    {
                        var jobj = jvalue.Obj;
                        var jobjIdentifier = GetString(jobj, "identifier");
                        // The first match wins, and the loop stops after it.
                        if (jobjIdentifier == identifier)
                        {
                            this.LoadJSON(jobj);
                            WasDefinitionFound = true;
                            break;
                        }
                    }

                    // An unknown identifier is logged, not thrown, leaving the object with only
                    // its identifier set.
                    if (!WasDefinitionFound)
                    {
                        Log.Error("Could not load definition with identifier: " + identifier);
                    }
                }
                else
                {
                    Log.Error("Could not find JSON file with filename " + JSONFilename + " or base object name " + JSONBaseObjectName + ".");
                }
            }

            /// <summary>
            /// Try and find a string in the provided json object with key strToLookup.
            /// </summary>
            protected static string GetString(JSONObject jsonObject, string strIdentifier, bool isOptional = true, bool outputToLower = false)
            {
                // A missing required key throws, but a present key whose value is not a string
                // only logs, and both return null when optional.
                if (jsonObject.ContainsKey(strIdentifier))
                {
                    string ret = jsonObject.GetString(strIdentifier);
                    if (ret != null)
                    {
                        // Turns escaped quotes left in the text (backslash then quote) into plain
                        // quotes.
                        ret = ret.Replace("\\\"", "\"");
                        if (outputToLower)
                        {
                            ret = ret.ToLower();
                        }

                        return ret;
                    }
                    else if (!isOptional)
                    {
                        Log.Error("GetString() found key " + strIdentifier + ", but the resulting string was null.");
                    }
                }
                else if (!isOptional)
                {
                    throw new Exception("JSONObject does not contain key " + strIdentifier + ", which is not optional.");
                }

                return null;
            }

            /// <summary>
            /// Try and find a boolean in the provided json object with key strToLookup.
            /// </summary>
            protected bool? GetBoolean(JSONObject jsonObject, string strIdentifier, bool isOptional = true, bool? defautValueIfUnspecified = null)
            {
                if (jsonObject.ContainsKey(strIdentifier))
                {
                    // A present key bypasses the default value, whatever it holds.
                    return jsonObject.GetBoolean(strIdentifier);
                }
                else if (!isOptional)
                {
                    throw new Exception("JSONObject for " + Identifier + " does not contain key " + strIdentifier + ", which is not optional.");
                }

                return defautValueIfUnspecified;
            }

            /// <summary>
            /// Try and find a json array in the provided json object with the key arrayIdentifier.
            /// </summary>
            protected JSONArray GetArray(JSONObject jsonObject, string arrayIdentifier, bool isOptional = true)
            {
                // Unlike the static overload, this one rejects a null object and can enforce that
                // the key is required.
                if (jsonObject == null)
                {
                    throw new System.Exception(Identifier + "'s provided JSONObject was null! Could not get array: " + arrayIdentifier);
                }

                if (jsonObject.ContainsKey(arrayIdentifier))
                {
                    return jsonObject.GetArray(arrayIdentifier);
                }
                else if (!isOptional)
                {
                    throw new Exception("JSONObject for " + Identifier + " does not contain key " + arrayIdentifier + ", which is not optional.");
                }

                return null;
            }

            /// <summary>
            /// Try and find a json array in the provided json object with the key arrayIdentifier.
            /// </summary>
            public static JSONArray GetArray(JSONObject jsonObject, string arrayIdentifier)
            {
                // Never throws for a missing key; callers must handle a null result.
                if (jsonObject.ContainsKey(arrayIdentifier))
                {
                    return jsonObject.GetArray(arrayIdentifier);
                }

                return null;
            }

            /// <summary>
            /// Try and find a json integer in the provided json object with the key integerIdentifier.
            /// </summary>
            protected int? GetInteger(JSONObject jsonObject, string integerIdentifier, bool isOptional = true, int? valueIfNull = null)
            {
                if (jsonObject == null)
                {
                    throw new System.Exception(Identifier + "'s provided JSONObject was null! Could not get integer: " + integerIdentifier);
                }

                if (jsonObject.ContainsKey(integerIdentifier))
                {
                    // The number is truncated toward zero, so 2.9 in the JSON becomes 2.
                    return (int)jsonObject.GetNumber(integerIdentifier);
                }
                else if (!isOptional)
                {
                    throw new Exception("JSONObject for " + Identifier + " does not contain key " + integerIdentifier + ", which is not optional.");
                }

                // valueIfNull applies only when the key is absent, not when its value is JSON
                // null.
                return valueIfNull;
            }

            /// <summary>
            /// Try and find a json float in the provided json object with the key floatIdentifier.
            /// </summary>
            protected float? GetFloat(JSONObject jsonObject, string floatIdentifier, bool isOptional = true)
            {
                if (jsonObject == null)
                {
                    throw new System.Exception(Identifier + "'s provided JSONObject was null! Could not get float: " + floatIdentifier);
                }

                if (jsonObject.ContainsKey(floatIdentifier))
                {
                    return (float)jsonObject.GetNumber(floatIdentifier);
                }
                else if (!isOptional)
                {
                    throw new Exception("JSONObject for " + Identifier + " does not contain key " + floatIdentifier + ", which is not optional.");
                }

                return null;
            }

            /// <summary>
            /// Try and find a json decimal in the provided json object with the key decimalIdentifier.
            /// </summary>
            protected decimal? GetDecimal(JSONObject jsonObject, string decimalIdentifier, bool isOptional = true)
            {
                if (jsonObject == null)
                {
                    throw new System.Exception(Identifier + "'s provided JSONObject was null! Could not get decimal: " + decimalIdentifier);
                }

                if (jsonObject.ContainsKey(decimalIdentifier))
                {
                    return (decimal)jsonObject.GetNumber(decimalIdentifier);
                }
                else if (!isOptional)
                {
                    throw new Exception("JSONObject for " + Identifier + " does not contain key " + decimalIdentifier + ", which is not optional.");
                }

                return null;
            }

            /// <summary>
            /// Try and find a json array of strings in the provided json object with the key arrayIdentifier.
            /// </summary>
            protected IEnumerable<string> GetArrayStr(JSONObject jsonObject, string arrayIdentifier, bool isOptional = true)
            {
                JSONArray jarray = this.GetArray(jsonObject, arrayIdentifier, isOptional);

                if (jarray != null)
                {
                    // Deferred: the string replacement runs each time the result is enumerated,
                    // and a non-string element fails only then.
                    return jarray.Select(a => a.Str.Replace("\\\"", "\""));
                }

                return null;
            }

            /// <summary>
            /// Try and find a json array of objects in the provided json object with the key objIdentifier.
            /// </summary>
            protected IEnumerable<JSONObject> GetArrayObj(JSONObject jsonObject, string objIdentifier, bool isOptional = true)
            {
                JSONArray jarray = this.GetArray(jsonObject, objIdentifier, isOptional);

                if (jarray != null)
                {
                    return jarray.Select(a => a.Obj);
                }

                return null;
            }

            /// <summary>
            /// Try and find a json array of integers in the provided json object with the key arrayIdentifier.
            /// </summary>
            protected IEnumerable<int> GetArrayInt(JSONObject jsonObject, string arrayIdentifier, bool isOptional)
            {
                JSONArray jarray = this.GetArray(jsonObject, arrayIdentifier, isOptional);

                if (jarray != null)
                {
                    // Each number is truncated to int as it is enumerated.
                    return jarray.Select(a => (int)a.Number);
                }

                return null;
            }

            /// <summary>
            /// Try and find a json object in the provided json object with the key objectKey.
            /// </summary>
            protected JSONObject GetObject(JSONObject jsonObject, string objectKey, bool isOptional = true)
            {
                if (jsonObject.ContainsKey(objectKey))
                {
                    return jsonObject.GetObject(objectKey);
                }
                else if (!isOptional)
                {
                    throw new System.Exception("JSONObject for " + Identifier + " does not contain object key " + objectKey + ", which is not optional.");
                }

                return null;
            }

            /// <summary>
            /// Take the json array of strings under the provided key, and map it to an array of enums of the provided type.
            /// If the provided enum is not optional, an exception will be thrown.
            /// If it is not optional and was not found, will return null.
            /// </summary>
            protected IEnumerable<T> GetArrayEnum<T>(JSONObject jsonObject, string key, bool isOptional = true)
            {
                // Parsing happens eagerly here, so a bad value fails during loading rather than
                // later.
                List<T> retList = new List<T>();
                IEnumerable<string> jstrArray = this.GetArrayStr(jsonObject, key, isOptional);
                if (jstrArray != null)
                {
                    foreach (string strValue in jstrArray)
                    {
                        T enumValue = GetEnum<T>(strValue);
                        retList.Add(enumValue);
                    }
                }

                // An empty array in the JSON gives null, the same as a missing key, so callers
                // cannot tell the two apart.
                if (retList.Any())
                {
                    return retList;
                }

                return null;
            }

            /// <summary>
            /// Take the provided json field and turn in into a nullable T (should be an enum).
            /// If the provided field is not optional, throw an exception if the provided JSONObject does not contain the provided key.
            /// </summary>
            protected T? GetEnum<T>(JSONObject jsonObject, string key, bool isOptional, T? valueIfNull = null) where T : struct
            {
                if (jsonObject == null)
                {
                    throw new System.Exception(Identifier + "'s provided JSONObject was null! Could not get enum: " + key);
                }

                if (jsonObject.ContainsKey(key))
                {
                    // A present key holding a non-string value leads to a null name, which makes
                    // Enum.Parse throw.
                    string name = GetString(jsonObject, key, isOptional);
                    return GetEnum<T>(name);
                }
                else if (!isOptional)
                {
                    throw new Exception("JSONObject for " + Identifier + " does not contain key " + key + ", which is not optional.");
                }

                return valueIfNull;
            }

            /// <summary>
            /// Trying to parse the provided string as an enum of type T.
            /// </summary>
            protected T GetEnum<T>(string enumValue)
            {
                // Enum.Parse is case sensitive and throws on an unknown name rather than returning
                // null, so the else branch below is not how bad values are reported.
                var parsedEnum = Enum.Parse(typeof(T), enumValue);
                if (parsedEnum != null)
                {
                    return (T)parsedEnum;
                }
                else
                {
                    throw new Exception($"{Identifier}: Provided value of {enumValue}, which could not be converted to a {typeof(T)}.");
                }
            }

            /// <summary>
            /// Try to find a json array of strings under the provided key.
            /// Convert these to identifiers of specific definitions.
            /// </summary>
            protected IEnumerable<T> GetArrayDefinitionByIdentifier<T>(JSONObject jsonObject, string key) where T : BaseDefinition, new()
            {
                // The key is optional; a missing key gives an empty list.
                IEnumerable<string> identifiers = this.GetArrayStr(jsonObject, key, true);
                List<T> retList = new List<T>();
                foreach (var fullString in identifiers ?? Enumerable.Empty<string>())
                {
                    // Unresolved identifiers are logged and skipped, so the result can be shorter
                    // than the JSON array.
                    T def = DefinitionCache.FindDefinitionByIdentifier<T>(fullString);
                    if (def != null)
                    {
                        retList.Add(def);
                    }
                    else
                    {
                        Log.Error($"Could not find a {typeof(T)} with identifier: {fullString}");
                    }
                }

                return retList;
            }

            /// <summary>
            /// Try to find a json array of definitons under the provided key.
            /// Create a instance of class T for all of these definitions.
            /// </summary>
            protected IEnumerable<T> CreateArrayDefinition<T>(JSONObject jsonObject, string baseObjectName) where T : BaseDefinition, new()
            {
                // As above, a missing key gives an empty list.
                IEnumerable<JSONObject> jsonDefs = this.GetArrayObj(jsonObject, baseObjectName);
                List<T> retList = new List<T>();
                foreach (var jsonDef in jsonDefs ?? Enumerable.Empty<JSONObject>())
                {
                    T def = this.CreateDefinition<T>(jsonDef);
                    retList.Add(def);
                }

                return retList;
            }

            /// <summary>
            /// Create a definition of type TResult from a provided JSONObject.
            /// This new definition will be completed by calling LoadJSON on it with the provided JSONObject.
            /// </summary>
            public T CreateDefinition<T>(JSONObject jsonObject) where T: BaseDefinition, new()
            {
                T ret = new T();
                ret.SetIdentifier(GetString(jsonObject, "identifier", false));
                ret.LoadJSON(jsonObject);

                return ret;
            }

            /// <summary>
            /// Create a definition of type TResult of a provided JSONObject.
            /// This new definition will be completed by calling LoadJSON on it with the provided JSONObject, whose value is found at the provided key.
            /// </summary>
            public T CreateDefinition<T>(JSONObject jsonObject, string key, bool isOptional) where T: BaseDefinition, new()
            {
                JSONObject jsonObjectDefinition = this.GetObject(jsonObject, key, isOptional); 
                if (jsonObjectDefinition != null)
                {
                    T ret = new T();
                    // The identifier is read from the outer object, not the nested one whose data
                    // is loaded.
                    ret.SetIdentifier(GetString(jsonObject, "identifier", false));
                    ret.LoadJSON(jsonObjectDefinition);

                    return ret;
                }
                else if (!isOptional)
                {
                    Log.Error($"Could not find parse {typeof(T)} with key \"{key}\", which is not optional.");
                }

                return default(T);
            }

            /// <summary>
            /// Get the full array of all JSON Definitions, i.e. mages.txt or cards.txt.
            /// </summary>
            public JSONArray GetJsonArrayOfDefinitions<T>() where T : BaseDefinition, new()
            {
                // A throwaway instance is created only to read its file and base object names.
                T retDef = new T();
                return retDef.LoadJSONArray();
            }
        }
    }
}
