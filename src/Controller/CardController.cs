/*
 * Wraps a Card model for the engine. Most properties forward straight to the model, while the
 * owner lookups go through FindLocationController and FindTurnTakerController to turn model
 * locations and turn takers into their controllers. Construction resets life to max for a card
 * that is not in a play area. Subclasses give a card its behaviour by overriding PrePlay, Play and
 * the deck and discard destinations. AddInPlayCardTriggers and RemoveCardTriggers pair up around
 * the AreInPlayTriggersActive flag, so a card's triggers are registered at most once until they
 * are removed.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class CardController : DamageTargetController
    {
        //The model this controller is built on
        public Handelabra.AeonsEnd.Engine.Model.Card Card { get; private set; }

        //Helper property
        public override BaseModel BaseModel
        {
            get
            {
                return Card;
            }
        }

        public LocationController OwnerLocationController
        {
            get
            {
                return FindLocationController(Card.OwnerLocation);
            }
        }
        public List<LocationController> OwnerLocationControllers
        {
            get
            {
                // Gives one controller per owner location, in the order of Card.OwnerLocations,
                // and builds a new list on every read.
                return (Card.OwnerLocations.Select(l => FindLocationController(l))).ToList();
            }
        }
        public TurnTakerController OwnerTurnTakerController
        {
            get
            {
                // A card with no owning turn taker yields null, so OwnerDeck and
                // DiscardDestination also give null for such a card.
                if (Card.OwnerTurnTaker != null)
                {
                    return FindTurnTakerController(Card.OwnerTurnTaker);
                }
                else
                {
                    return null;
                }
            }
        }
        public int InstanceIdentifier
        {
            get
            {
                return Card.InstanceIdentifier;
            }
        }
        public string IdentifierAndInstance
        {
            get
            {
                // Joins the two values with no separator, so identifier "Foo" with instance 2
                // gives "Foo2".
                return string.Format("{0}{1}", Identifier, InstanceIdentifier);
            }
        }
        public string ExpansionIdentifier
        {
            get
            {
                return Card.ExpansionIdentifier;
            }
        }
        public bool IsPlayerCard
        {
            get
            {
                return Card.IsPlayerCard;
            }
        }
        public bool IsTurnOrderCard
        {
            get
            {
                return Card.IsTurnOrderCard;
            }
        }
        public CardType CardType
        {
            get
            {
                return Card.CardType;
            }
        }
        public string FlavorBody
        {
            get
            {
                return Card.FlavorBody;
            }
        }
        public string FlavorQuoteIdentifier
        {
            get
            {
                return Card.FlavorQuoteIdentifier;
            }
        }
        public string FlavorQuoteSpeaker
        {
            get
            {
                return Card.FlavorQuoteSpeaker;
            }
        }
        public string FlavorQuoteBody
        {
            get
            {
                return Card.FlavorQuoteBody;
            }
        }
        public IEnumerable<string> EffectBody
        {
            get
            {
                return Card.EffectBody;
            }
        }
        public IEnumerable<string> ShortEffectBody
        {
            get
            {
                return Card.ShortEffectBody;
            }
        }
        //Track if the in play triggers have been applied for this card
        public bool AreInPlayTriggersActive { get; private set; }
        public bool IsInPlay
        {
            get
            {
                return Card.IsInPlay;
            }
        }
        public bool IsInHand
        {
            get
            {
                return Card.IsInHand;
            }
        }
        public int Cost
        {
            get
            {
                return Card.Cost;
            }
        }
        public bool KnownOrdering
        {
            get
            {
                return Card.KnownOrdering;
            }
        }
        public bool KnownExistence
        {
            get
            {
                return Card.KnownExistence;
            }
        }


        public virtual LocationController DiscardDestination
        {
            get
            {
                // Null for a card without an owning turn taker, as OwnerDeck is.
                return OwnerTurnTakerController?.Discard;
            }
        }
        public virtual LocationController OwnerDeck
        {
            get
            {
                if (OwnerTurnTakerController != null)
                {
                    return OwnerTurnTakerController.Deck;
                }
                return null;
            }
        }
        /// <summary>
        /// Base cards report no pre-play step, which matches the empty default body of PrePlay.
        /// </summary>
        public virtual bool UsesPrePlay
        {
            get
            {
                return false;
            }
        }

        public CardController(GameController gameController, Handelabra.AeonsEnd.Engine.Model.Card card)
          : base(gameController, card)
        {
            // Card is stored before the null check and the MaxLife read, because both depend on
            // it.
            this.Card = card;
            this.AreInPlayTriggersActive = false;
            // A null card is accepted here and simply skips the life reset.
            if (Card != null)
            {
                //if the card is not in play, set life to max on creation
                if ((Card.OwnerLocation == null || !Card.OwnerLocation.IsPlayArea)
                    && DamageTarget != null)
                {
                    // A card built while its owner location is already a play area keeps whatever
                    // life its model holds.
                    DamageTarget.SetLife(MaxLife);
                }
            }
        }

        public virtual IEnumerator PrePlay()
        {
            // The default yields a single null and then ends, so callers can run any card's Play
            // or PrePlay as a coroutine whether or not it is overridden.
            yield return null;
            yield break;
        }
        public virtual IEnumerator Play()
        {
            yield return null;
            yield break;
        }
        public override string ToString()
        {
            return string.Format("[{0}: IdentifierAndInstance={1}]", GetType().Name, IdentifierAndInstance);
        }
        //save on casting, and don't have to check types first
        public PlayerCardController ToPlayerCard()
        {
            // Returns null when this controller is not a PlayerCardController, so callers must
            // check the result.
            return this as PlayerCardController;
        }
        public TurnOrderCardController ToTurnOrderCard()
        {
            return this as TurnOrderCardController;
        }
        public virtual bool ShouldOwnedActivationsBeEnabled(Activation act)
        {
            // By default every owned activation stays enabled; subclasses narrow this.
            return true;
        }
        public virtual bool IsCopyOfCard(CardController otherCard)
        {
            // Copies are matched on Identifier alone, so two instances with different
            // InstanceIdentifier values count as copies of each other.
            return Identifier == otherCard.Identifier;
        }
        public void AddInPlayCardTriggers()
        {
            // Guard so that a second call while triggers are active does not register AddTriggers'
            // triggers twice.
            if (AreInPlayTriggersActive)
            {
                return;
            }
            AddTriggers();
            AreInPlayTriggersActive = true;
        }
        public void RemoveCardTriggers()
        {
            GameController.RemoveTriggersForCard(this, false);
            // Clearing the flag lets a later AddInPlayCardTriggers register the triggers again.
            AreInPlayTriggersActive = false;
        }
        public void SetKnownOrdering(bool knownValue)
        {
            Card.SetKnownOrdering(knownValue);
        }

        public void SetKnownExistence(bool knownValue)
        {
            Card.SetKnownExistence(knownValue);
        }

    }

}
