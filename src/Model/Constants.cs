using System.Collections.Generic;

namespace Handelabra.AeonsEnd.Engine.Model
{
    /// <summary>
    /// Fixed game values.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Added to Gravehold's base life of 30, one entry per Difficulty value, indexed by
        /// (int)Difficulty: Beginner, Standard, Veteran, Expert, Extinction.
        /// </summary>
        public static readonly int[] VariableDifficultyGraveholdLifeModifier = { 5, 0, 0, 0, -5 };

        /// <summary>
        /// Added to the nemesis's definition life, indexed by (int)Difficulty.
        /// </summary>
        public static readonly int[] VariableDifficultyNemesisLifeModifier = { -10, -5, 0, 0, 10 };

        /// <summary>
        /// Added to each mage's definition life, indexed by (int)Difficulty.
        /// </summary>
        public static readonly int[] VariableDifficultyMageLifeModifier = { 2, 0, 0, 0, -2 };

        /// <summary>
        /// The spells that can appear in a supply pile, in the order DefinitionCache loads them.
        /// </summary>
        public static readonly IEnumerable<string> AllNonUniqueSpellIdentifiers = new string[]
        {
            "AmplifyVision",
            "ArcaneNexus",
            "Blaze",
            "BuriedLight",
            "ChaosArc",
            "ConsumingVoid",
            "DarkFire",
            "EssenceTheft",
            "FeralLightning",
            "Flare",
            "Ignite",
            "Immolate",
            "LavaBolt",
            "LavaTendril",
            "OblivionSwell",
            "PhoenixFlame",
            "PlanarInsight",
            "Radiance",
            "SagesBrand",
            "ScryingBolt",
            "SpectralEcho",
            "WildfireWhip",
        };
    }
}
