/*
 * Wraps a nemesis card definition as a playable card: the constructor stores the identifier and
 * definition and sets max life from it, and every tier, type, text and power property reads
 * through that definition. The definition field is skipped by serialization, so after loading,
 * Deserialize looks the definition up again by the saved Identifier. PowerCount is the one
 * card-specific counter, changed only through SetPowerCount.
 */
using System;
using System.Collections.Generic;
using Handelabra.AeonsEnd.Engine;
using Handelabra.AeonsEnd.Engine.Model;
using Handelabra.AeonsEnd.Engine.Model.Definitions;

namespace Handelabra.AeonsEnd.Engine.Model
{
    [Serializable]
    public class NemesisCard : Card
    {
        /// <summary>
        /// Not serialized; rebuilt in Deserialize from Identifier, so the two must stay in step.
        /// </summary>
        [NonSerialized]
        private NemesisCardDefinition _nemesisCardDefinition;

        /// <summary>
        /// Null until SetPowerCount is called; the constructor does not copy InitialPowerCount into
        /// it.
        /// </summary>
        public int? PowerCount { get; private set; }

        public int Tier => NemesisCardDefinition.Tier;

        public NemesisCardType NemesisCardType => NemesisCardDefinition.Type;

        public string NemesisIdentifier => NemesisCardDefinition.NemesisIdentifier;

        public IEnumerable<string> ImmediatelyEffectBody => NemesisCardDefinition.ImmediatelyEffectBody;

        public IEnumerable<string> ShortImmediatelyEffectBody => NemesisCardDefinition.ShortImmediatelyEffectBody;

        public IEnumerable<string> ToDiscardEffectBody => NemesisCardDefinition.ToDiscardEffectBody;

        public IEnumerable<string> ShortToDiscardEffectBody => NemesisCardDefinition.ShortToDiscardEffectBody;

        public IEnumerable<string> PowerEffectBody => NemesisCardDefinition.PowerEffectBody;

        public IEnumerable<string> ShortPowerEffectBody => NemesisCardDefinition.ShortPowerEffectBody;

        public IEnumerable<string> PersistentEffectBody => NemesisCardDefinition.PersistentEffectBody;

        public IEnumerable<string> ShortPersistentEffectBody => NemesisCardDefinition.ShortPersistentEffectBody;

        public int? InitialPowerCount => NemesisCardDefinition.InitialPowerCount;

        /// <summary>
        /// Null when the owning turn taker is not a Nemesis, because of the as cast.
        /// </summary>
        public Nemesis OwnerNemesis => OwnerTurnTaker as Nemesis;

        public override CardDefinition CardDefinition => _nemesisCardDefinition;

        private NemesisCardDefinition NemesisCardDefinition => _nemesisCardDefinition;

        /// <summary>
        /// Each type check compares the one stored type, so at most one of these is true for a
        /// card.
        /// </summary>
        public bool IsAttack => NemesisCardType == NemesisCardType.Attack;

        public bool IsMinion => NemesisCardType == NemesisCardType.Minion;

        public bool IsPower => NemesisCardType == NemesisCardType.Power;

        public bool IsStrike => NemesisCardType == NemesisCardType.Strike;

        public bool IsCorruption => NemesisCardType == NemesisCardType.Corruption;

        public NemesisCard(NemesisCardDefinition definition, Nemesis ownerNemesis, Location deck = null, Location discard = null)
            : base(CardType.Nemesis, ownerNemesis, deck, discard)
        {
            // Identifier is the key Deserialize later uses to find this definition, so it is
            // stored alongside it.
            Identifier = definition.Identifier;
            _nemesisCardDefinition = definition;
            SetMaxLife(definition.MaxLife);
        }

        protected override void Deserialize()
        {
            // When the cache has no entry for the identifier, the field is left as it was.
            NemesisCardDefinition nemesisCardDefinition = DefinitionCache.GetNemesisCardDefinition(Identifier);
            if (nemesisCardDefinition != null)
            {
                SetDefinition(nemesisCardDefinition);
            }
        }

        public override string ToString() => $"[{GetType().Name}: PowerCount={PowerCount}]";

        public void SetPowerCount(int newPowerCount)
        {
            PowerCount = newPowerCount;
        }

        /// <summary>
        /// Replaces only the definition; Identifier and max life keep their earlier values.
        /// </summary>
        public void SetDefinition(NemesisCardDefinition definition)
        {
            _nemesisCardDefinition = definition;
        }
    }
}
