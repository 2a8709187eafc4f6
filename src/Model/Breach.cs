using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.AeonsEnd.Engine.Model.Definitions;

namespace Handelabra.AeonsEnd.Engine.Model
{
    /// <summary>
    /// One of a mage's breaches, a sub-location of the mage's breach area where spells are
    /// prepped. A closed breach has a rotation; a null rotation marks it as open.
    /// </summary>
    [Serializable]
    public class Breach : Location
    {
        /// <summary>
        /// Not written to the save data; Mage.Deserialize re-attaches it through SetDefinition, and Deserialize for a destroyed breach.
        /// </summary>
        [NonSerialized]
        private BreachDefinition _breachDefinition;

        private BreachDefinition BreachDefinition => _breachDefinition;

        /// <summary>
        /// The current rotation. Each focus lowers it by 1, and null means the breach is open.
        /// </summary>
        public int? Rotation { get; private set; }

        /// <summary>
        /// The rotation the breach starts the game at; null for a breach that starts open.
        /// </summary>
        public int? InitialRotation { get; private set; }

        public bool IsOpen => Rotation == null;

        public int Number => BreachDefinition.Number;

        public override string Title => BreachDefinition.Title;

        public string ShortTitle => BreachDefinition.ShortTitle;

        /// <summary>
        /// The costs at each rotation, indexed by rotation: entry 0 holds the costs at rotation 0,
        /// entry 1 those at rotation 1, and so on.
        /// </summary>
        public IEnumerable<Model.Rotation> Rotations => BreachDefinition.Rotations;

        public int? AdjustDamage => BreachDefinition.AdjustDamage;

        /// <summary>
        /// The base open cost at the current rotation. Null when the breach is open, or when no
        /// cost is given for this rotation.
        /// </summary>
        public int? OpenCost => CurrentRotationCosts?.OpenCost;

        /// <summary>
        /// The base focus cost at the current rotation. A breach at rotation 0 can only be opened,
        /// so it has no focus cost; otherwise the same rules as OpenCost apply.
        /// </summary>
        public int? FocusCost => Rotation == 0 ? null : CurrentRotationCosts?.FocusCost;

        /// <summary>
        /// The identifier of the mage the breach was created for. It is read from the original
        /// owner, so it stays the same after the breach is destroyed and moved out of the game.
        /// </summary>
        public string MageIdentifier => (OriginalOwnerTurnTaker as Mage)?.Identifier;

        private Model.Rotation CurrentRotationCosts
        {
            get
            {
                if (Rotation == null || Rotations == null)
                {
                    return null;
                }
                return Rotations.ElementAtOrDefault(Rotation.Value);
            }
        }

        /// <summary>
        /// The breach takes its definition's identifier, by which Mage.Deserialize matches it to
        /// the definition again. Its rotation stays unset until SetCurrentRotation is called.
        /// </summary>
        public Breach(BreachDefinition definition, Location owner, int? initialRotation)
            : base(owner, LocationType.Breach, null, definition.Identifier)
        {
            _breachDefinition = definition;
            InitialRotation = initialRotation;
        }

        /// <summary>
        /// Mage.Deserialize restores the breaches still in a breach area; a destroyed breach, moved
        /// out of the game, finds its definition here through the mage it was created for.
        /// </summary>
        protected override void Deserialize()
        {
            _breachDefinition = DefinitionCache.GetMageDefinition(MageIdentifier).BreachDefinitions.First(bd => bd.Identifier == Identifier);
        }

        public void SetDefinition(BreachDefinition definition)
        {
            _breachDefinition = definition;
        }

        public void SetCurrentRotation(int? rotation)
        {
            Rotation = rotation;
        }
    }
}
