using System;
using System.Collections.Generic;

namespace Handelabra.AeonsEnd.Engine.Model
{
    /// <summary>
    /// The base of every entity model (game, turn takers, cards, locations, states). It holds the
    /// identifier and a per-model property store that is saved with the game.
    /// </summary>
    [Serializable]
    public abstract class BaseModel
    {
        /// <summary>
        /// Controllers keep coroutine state here instead of in fields, so it survives a save and
        /// reload. Values are strings, bools and ints; a key holding null counts as not set.
        /// </summary>
        private Dictionary<string, object> _properties = new Dictionary<string, object>();

        /// <summary>
        /// Set by each subclass, usually from its definition, so the model can be matched to that
        /// definition again after a load.
        /// </summary>
        public virtual string Identifier { get; protected set; }

        /// <summary>
        /// The display name. Falls back to the Identifier when a subclass gives no title.
        /// </summary>
        public virtual string Title
        {
            get { return Identifier; }
        }

        /// <summary>
        /// Called once for every model after the game has been loaded; subclasses re-attach what is
        /// not saved, such as their definitions.
        /// </summary>
        protected virtual void Deserialize()
        {
        }

        /// <summary>
        /// The entry point the game uses to run Deserialize on each of its models after a load.
        /// </summary>
        internal void DeserializeModel()
        {
            this.Deserialize();
        }

        #region Properties

        public void ClearProperty(string key)
        {
            _properties.Remove(key);
        }

        public void SetPropertyString(string key, string value)
        {
            _properties[key] = value;
        }

        public void SetPropertyBool(string key, bool? value)
        {
            _properties[key] = value;
        }

        public void SetPropertyInt(string key, int? value)
        {
            _properties[key] = value;
        }

        /// <summary>
        /// Adds 1 to an int property; an unset key counts as 0, so it becomes 1.
        /// </summary>
        public void IncrementProperty(string key)
        {
            SetPropertyInt(key, GetPropertyInt(key, 0) + 1);
        }

        /// <summary>
        /// Returns defaultValue when the key holds no int.
        /// </summary>
        public int? GetPropertyInt(string key, int? defaultValue = null)
        {
            object value;
            if (_properties.TryGetValue(key, out value) && value is int)
            {
                return (int)value;
            }
            return defaultValue;
        }

        /// <summary>
        /// Null means the key holds no bool.
        /// </summary>
        public bool? GetPropertyBool(string key)
        {
            object value;
            _properties.TryGetValue(key, out value);
            return value as bool?;
        }

        public string GetPropertyString(string key)
        {
            object value;
            _properties.TryGetValue(key, out value);
            return value as string;
        }

        #endregion
    }
}
