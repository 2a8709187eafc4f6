using System;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.AeonsEnd.Engine.Model
{
    /// <summary>
    /// One unit of a mage's aether. Unrestricted aether can be spent on anything; restricted
    /// aether only on the aether types it lists.
    /// </summary>
    [Serializable]
    public class Aether
    {
        private List<AetherType> _aetherTypes;
        private List<AetherType> _mustBeSpentOnAetherTypes;

        /// <summary>
        /// True when at least one aether type is listed.
        /// </summary>
        public bool IsRestricted => _aetherTypes != null && _aetherTypes.Any();

        public bool CanBeSpentOnVortex => CanBeSpentOnAetherType(AetherType.Vortex);

        public bool CanBeSpentOnCharges => CanBeSpentOnAetherType(AetherType.Charge);

        public bool CanBeSpentOnGems => CanBeSpentOnAetherType(AetherType.Gem);

        public bool CanBeSpentOnRelics => CanBeSpentOnAetherType(AetherType.Relic);

        public bool CanBeSpentOnSpells => CanBeSpentOnAetherType(AetherType.Spell);

        /// <summary>
        /// Null or empty aetherTypes make the aether unrestricted. With no must-spend list,
        /// restricted aether must be spent on its own aether types.
        /// </summary>
        public Aether(IEnumerable<AetherType> aetherTypes, IEnumerable<AetherType> mustBeSpentOnAetherTypes)
        {
            _aetherTypes = aetherTypes?.ToList();
            _mustBeSpentOnAetherTypes = mustBeSpentOnAetherTypes?.ToList();
        }

        /// <summary>
        /// Unrestricted aether can be spent on every type.
        /// </summary>
        public bool CanBeSpentOnAetherType(AetherType aetherType)
        {
            return !IsRestricted || _aetherTypes.Contains(aetherType);
        }

        /// <summary>
        /// Unrestricted aether never must be spent on a type.
        /// </summary>
        public bool MustBeSpentOnAetherType(AetherType aetherType)
        {
            if (_mustBeSpentOnAetherTypes != null)
            {
                return _mustBeSpentOnAetherTypes.Contains(aetherType);
            }
            return IsRestricted && _aetherTypes.Contains(aetherType);
        }

        public override string ToString()
        {
            return IsRestricted ? "[Aether: " + _aetherTypes.ToCommaList() + "]" : "[Aether]";
        }
    }
}
