using System;
using System.Collections.Generic;
using Handelabra.AeonsEnd.Engine.Model.Definitions;

namespace Handelabra.AeonsEnd.Engine.Model
{
    /// <summary>
    /// A gem, relic or spell card instance, owned by a mage or lying in a supply pile.
    /// </summary>
    [Serializable]
    public class PlayerCard : Card
    {
        /// <summary>
        /// Not written to the save data, so after loading this stays null until Deserialize
        /// restores it; every definition-backed property below throws until then.
        /// </summary>
        [NonSerialized]
        private PlayerCardDefinition _playerCardDefinition;

        public override CardDefinition CardDefinition => _playerCardDefinition;

        private PlayerCardDefinition PlayerCardDefinition => _playerCardDefinition;

        public PlayerCardType PlayerCardType => PlayerCardDefinition.PlayerCardType;

        public override int Cost => PlayerCardDefinition.Cost;

        public int? Aether => PlayerCardDefinition.Aether;

        public int? Damage => PlayerCardDefinition.Damage;

        /// <summary>
        /// The durability printed on the card.
        /// </summary>
        public int? BaseDurability => PlayerCardDefinition.Durability;

        /// <summary>
        /// The durability left; it starts at BaseDurability and only SetDurability changes it.
        /// </summary>
        public int? Durability { get; private set; }

        public int? NumberOfBreachesRequired => PlayerCardDefinition.NumberOfBreachesRequired;

        public string EffectFootnote => PlayerCardDefinition.EffectFootnote;

        public string CastEffectFootnote => PlayerCardDefinition.CastEffectFootnote;

        public IEnumerable<string> CastEffectBody => PlayerCardDefinition.CastEffectBody;

        public IEnumerable<string> ShortCastEffectBody => PlayerCardDefinition.ShortCastEffectBody;

        public bool IsGem => PlayerCardType == PlayerCardType.Gem;

        public bool IsRelic => PlayerCardType == PlayerCardType.Relic;

        public bool IsSpell => PlayerCardType == PlayerCardType.Spell;

        /// <summary>
        /// True only for the spells Xae's supply pile creates.
        /// </summary>
        public bool IsVortexCard { get; private set; }

        public Mage OwnerMage => OwnerTurnTaker as Mage;

        /// <summary>
        /// The aether types this card can be bought with besides unrestricted aether: its own card
        /// type, plus Vortex for a vortex card.
        /// </summary>
        public IEnumerable<AetherType> AetherTypes
        {
            get
            {
                List<AetherType> aetherTypes = new List<AetherType>();
                if (IsGem)
                {
                    aetherTypes.Add(AetherType.Gem);
                }
                else if (IsRelic)
                {
                    aetherTypes.Add(AetherType.Relic);
                }
                else if (IsSpell)
                {
                    aetherTypes.Add(AetherType.Spell);
                }
                if (IsVortexCard)
                {
                    aetherTypes.Add(AetherType.Vortex);
                }
                return aetherTypes;
            }
        }

        public PlayerCard(PlayerCardDefinition definition, TurnTaker owner = null, Location deck = null, Location discard = null, bool isVortexCard = false)
            : base(CardType.Player, owner, deck, discard)
        {
            // Identifier is set before the definition so the card can be matched to its cached
            // definition after a load.
            Identifier = definition.Identifier;
            _playerCardDefinition = definition;
            Durability = definition.Durability;
            IsVortexCard = isVortexCard;
        }

        protected override void Deserialize()
        {
            // If the identifier has no cached definition, the card keeps a null definition rather
            // than failing here.
            PlayerCardDefinition playerCardDefinition = DefinitionCache.GetPlayerCardDefinition(Identifier);
            if (playerCardDefinition != null)
            {
                _playerCardDefinition = playerCardDefinition;
            }
        }

        public void SetDurability(int? durability)
        {
            Durability = durability;
        }
    }
}
