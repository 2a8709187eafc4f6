/*
 * Wraps a player card model for the engine, exposing its stats and rewriting its cast text so that
 * any damage boost stored on the controller shows in both the full and the short text. Gaining a
 * card is handled through three overridable members: a flag, a list of destinations and a response
 * coroutine. The base versions do nothing beyond sending a gained card to the discard.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
	public class PlayerCardController : CardController, IDamageSource
	{
		public PlayerCardType PlayerCardType { get { return PlayerCard.PlayerCardType; } }

        public int? Aether { get { return PlayerCard.Aether; } }

        /// <summary>
        /// The boost comes from the "VortexDamageIncreaseKey" property, which defaults to 0. If the
        /// model's Damage is null, the sum stays null.
        /// </summary>
        public int? Damage { get { return PlayerCard.Damage + GetPropertyInt("VortexDamageIncreaseKey", 0); } }

        public int? BaseDurability { get { return PlayerCard.BaseDurability; } }

        public int? Durability { get { return PlayerCard.Durability; } }
        public int? NumberOfBreachesRequired { get { return PlayerCard.NumberOfBreachesRequired; } }

        public string EffectFootnote { get { return PlayerCard.EffectFootnote; } }

        /// <summary>
        /// Returns null when the model has no cast body. Otherwise each line's [Damage] token is
        /// replaced, and the value is bolded when boosted. For example, base 2 with a boost of 1
        /// gives "&lt;b&gt;3&lt;/b&gt;".
        /// </summary>
        public IEnumerable<string> CastEffectBody
        {
            get
            {
                List<string> newCastEffect = null;
                if(PlayerCard.CastEffectBody != null)
                {
                    int? damage = Damage;
                    newCastEffect = new List<string>();
                    bool replacedDamage = false;
                    foreach(string text in PlayerCard.CastEffectBody)
                    {
                        string damageString = damage.ToString();
                        if (damage != PlayerCard.Damage)
                        {
                            damageString = String.Format("<b>{0}</b>", damage);
                        }
                        string newString = text;
                        if (text.Contains("[Damage]"))
                        {
                            newString = text.Replace("[Damage]", damageString);
                            replacedDamage = true;
                        }
                        newCastEffect.Add(newString);
                    }
                    // if the damage has been boosted, but there's no [Damage] in the effect text and the card had no damage of its own - add a footnote
                    if (!replacedDamage && damage > 0 && PlayerCard.Damage == 0)
                    {
                        newCastEffect.Add(String.Format("<b>Deals {0} additional damage.</b>", damage));
                    }
                }
                return newCastEffect;
            }
        }

        /// <summary>
        /// Unlike CastEffectBody, this version never bolds the number.
        /// </summary>
        public IEnumerable<string> ShortCastEffectBody
        {
            get
            {
                List<string> newCastEffect = null;
                if (PlayerCard.ShortCastEffectBody != null)
                {
                    int? damage = Damage;
                    newCastEffect = new List<string>();
                    foreach(string text in PlayerCard.ShortCastEffectBody)
                    {
                        string newText = text;
                        if(text.Contains("[Damage]"))
                        {
                            newText = text.Replace("[Damage]", damage.ToString());
                        }
                        else 
                        {
                            // This check runs for each line that lacks the token, so every such
                            // line gets the suffix. For example, base 0 with a boost of 3 turns
                            // "Gain 1" into "Gain 1{Damage3}".
                            if(damage > 0 && PlayerCard.Damage == 0)
                            {
                                newText = text + String.Format("{{Damage{0}}}", damage);
                            }
                        }
                        newCastEffect.Add(newText);
                    }
                }
                return newCastEffect;
            }
        }

        public string CastEffectFootnote
        {
            get { return PlayerCard.CastEffectFootnote; }
        }

        public bool IsGem { get { return PlayerCard.IsGem; } }

        public bool IsRelic { get { return PlayerCard.IsRelic; } }

        public bool IsSpell { get { return PlayerCard.IsSpell; } }

        public IEnumerable<AetherType> AetherTypes { get { return PlayerCard.AetherTypes; } }

		public MageController OwnerMageController { get { return FindMageController(PlayerCard.OwnerMage); } }

		/// <summary>
		/// Null when Card is not a player card model; every stat property above reads through this
		/// without a null check.
		/// </summary>
		public Handelabra.AeonsEnd.Engine.Model.PlayerCard PlayerCard { get { return Card as Handelabra.AeonsEnd.Engine.Model.PlayerCard; } }

        /// <summary>
        /// Yields null rather than an empty sequence when there is no owner; otherwise the owning
        /// mage alone.
        /// </summary>
        public IEnumerable<MageController> DecisionMakers
        {
            get
            {
                MageController controller = OwnerMageController;
                if (controller == null)
                {
                    return null;
                }
                return controller.ToEnumerable();
            }
        }

        public bool IsVortexCard
        {
            get { return PlayerCard.IsVortexCard; }
        }

        public PlayerCardController(GameController gameController, Handelabra.AeonsEnd.Engine.Model.PlayerCard playerCard) : base(gameController, playerCard)
		{
		}

        /// <summary>
        /// Paired with OnGainResponse; subclasses override both to react when the card is gained.
        /// </summary>
        public virtual bool CallOnGainResponse
        {
            get { return false; }
        }

        /// <summary>
        /// By default, a gained card goes only to the gaining mage's discard.
        /// </summary>
        public virtual IEnumerable<LocationController> GetGainCardDestinations(MageController mage)
        {
            return new LocationController[] { mage.Discard };
        }

        /// <summary>
        /// Null when this controller is not a spell controller.
        /// </summary>
        public SpellPlayerCardController ToSpell()
        {
            return this as SpellPlayerCardController;
        }

        public override bool IsCopyOfCard(CardController otherCard)
        {
            bool isCopy = base.IsCopyOfCard(otherCard);
            if (otherCard is PlayerCardController)
            {
                PlayerCardController copyCtrl = otherCard as PlayerCardController;
                // With &=, this can only turn the base result from true to false. Two null
                // durabilities count as equal.
                isCopy &= (Durability == copyCtrl.Durability);
            }
            return isCopy;
        }

        public virtual IEnumerator OnGainResponse(GainCardAction gc)
        {
            // The base response yields once and does nothing.
            yield return null;
        }
	}
}
