/*
 * Moves a card model into a target location, and optionally into extra locations as well.
 * Afterwards it may start playing or prepping a card that reaches its owner's hand during the main
 * state. The source location is fixed at construction: a spell with an owning breach records that
 * breach, and any other card records its current owner location. DoAction cancels play or prep
 * activations for a card leaving hand, removes triggers when the card leaves play, adds the card
 * to the target, reassesses card knowledge, and resets life and power counts for cards leaving
 * play. AfterAction then handles the hand case.
 */
using Handelabra.AeonsEnd.Engine;
using Handelabra.AeonsEnd.Engine.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class MoveCardAction : GameAction
    {

        public CardController CardBeingMoved { get; protected set; }
        public LocationController ToLocationController { get; protected set; }
        public LocationController FromLocationController { get; protected set; }
        /// <summary>
        /// A null index passes null to Location.AddCard, which then decides where the card goes.
        /// </summary>
        public int? Index { get; protected set; }
        public MoveCardReason MoveCardReason { get; private set; }
        public List<LocationController> AdditionalDestinations { get; private set; }

        public override bool UsesAfterAction
        {
            get
            {
                return true;
            }
        }

        public MoveCardAction(GameController gameController, BaseController source, CardController cardController, LocationController toLocationController, MoveCardReason reason, int? index = null, List<LocationController> additionalDestinations = null) : base(gameController, source)
		{
            CardBeingMoved = cardController;
			ToLocationController = toLocationController;

            // A spell that has an owning breach records that breach as its source instead of its
            // owner location.
            if (cardController is SpellPlayerCardController && (cardController as SpellPlayerCardController).OwnerBreachController != null)
            {
                FromLocationController = (cardController as SpellPlayerCardController).OwnerBreachController;
            }
            else
            {
                FromLocationController = cardController.OwnerLocationController;
            }
            
			MoveCardReason = reason;

            Index = index;

            AdditionalDestinations = additionalDestinations;
        }

        public override void DoAction()
        {
            Card cardModel = CardBeingMoved.Card;
            if (cardModel != null && ToLocationController != null)
            {
                Location location = ToLocationController.Location;
                if (location != null)
                {
                    // Play and prep activations tied to this card are removed only when the card
                    // is leaving a hand, so they cannot be used once it has moved.
                    if (CardBeingMoved.IsInHand)
                    {
                        var playCardActivations = GameController.Activations.Where(a => a is PlayCardActivation).Where(p => (p as PlayCardActivation).PlayerCardToPlay == CardBeingMoved);
                        var prepSpellCardActivations = GameController.Activations.Where(a => a is PrepSpellActivation).Where(p => (p as PrepSpellActivation).SpellToPrep == CardBeingMoved);
                        // Union merges both kinds of activation so a single Deactivate call
                        // removes them all.
                        var cardActivations = playCardActivations.Union(prepSpellCardActivations);
                        if (cardActivations.Any())
                        {
                            GameController.Deactivate(this, cardActivations);
                        }
                    }
                    // This check reads the card's owner location before AddCard runs, and only
                    // removes triggers on the move from play to a place outside play.
                    if (CardBeingMoved.OwnerLocationController.IsPlayArea && !ToLocationController.IsPlayArea)
                    {
                        CardBeingMoved.RemoveCardTriggers();
                    }
                    // Move the card
                    location.AddCard(cardModel, toIndex: Index);
                    // Card knowledge is assessed against the last non-Activation controller in the
                    // source chain. That value is null if every source is an activation.
                    BaseController affectsCardsSourceController = GetSourcesRecursive().Where((BaseController bc) => !(bc is Activation)).LastOrDefault();
                    GameController.AssessCardKnowledge(this, affectsCardsSourceController);

                    // This uses FromLocationController from construction. A card leaving play gets
                    // its life reset to MaxLife, and a nemesis power card gets its initial power
                    // count back, so the card starts fresh if it returns to play.
                    if (!ToLocationController.IsPlayArea && FromLocationController.IsPlayArea)
                    {
                        if (CardBeingMoved.MaxLife != null)
                        {
                            CardBeingMoved.DamageTarget.SetLife(CardBeingMoved.MaxLife);
                        }
                        if (CardBeingMoved.IsNemesisCard && CardBeingMoved.ToNemesisCard().IsPower)
                        {
                            CardBeingMoved.ToNemesisCard().SetInitialPowerCount();
                        }
                    }
                }
                else
                {
                    // When the target has no model, a warning is logged. The additional
                    // destinations below are still processed.
                    Log.Warning("MoveCardAction could not find model ToLocationController: " + ToLocationController.Title);
                }

                // Move the card to additional destinations
                if (AdditionalDestinations != null && AdditionalDestinations.Any())
                {
                    foreach (var lc in AdditionalDestinations)
                    {
                        // Each extra location receives the same card at the same index, with the
                        // multi-location flag set on the add.
                        lc.Location.AddCard(cardModel, toIndex: Index, cardGoingToMultipleLocations: true);
                    }
                }
            }
        }

        public override IEnumerator AfterAction()
        {
            // All five conditions must hold: the reason is MoveCardToHand, the card is now in
            // hand, that hand belongs to this action's mage controller, the current state is Main,
            // and the card is a player card.
            if (MoveCardReason == MoveCardReason.MoveCardToHand
                && CardBeingMoved.IsInHand
                && CardBeingMoved.OwnerLocationController.OwnerMageController == MageController
                && GameController.IsCurrentState(StateType.Main)
                && CardBeingMoved.IsPlayerCard)
            {
                PlayerCardController playerCardController = CardBeingMoved as PlayerCardController;
                if (playerCardController.IsSpell)
                {
                    // A spell gets a prep-spell activation without waiting. Any other card runs
                    // the play-card coroutine, which finishes before AfterAction ends.
                    GameController.ActivatePrepSpell(this, playerCardController as SpellPlayerCardController);
                }
                else
                {
                    IEnumerator coroutine = GameController.ActivatePlayCard(this, playerCardController, false);
                    GameController.ExhaustCoroutine(coroutine);
                    yield return GameController.StartCoroutine(coroutine);
                }
            }
        }

        public override string ToString()
		{
			string fromLocationName = FromLocationController == null ? "null" : FromLocationController.Title;
			string toLocationName = ToLocationController == null ? "null" : ToLocationController.Title;
			return "[" + GetType().Name + ": Card=" + CardBeingMoved.Identifier + ", To=" + toLocationName + ", From=" + fromLocationName + "]";
		}

		public override string ToFriendlyString(bool past)
		{
			// A null target title shows as an empty name. For example, "Foo moved to ." is the
			// result when past is true.
			string toLocationName = ToLocationController.Title ?? "";
			string movesOrMoved = past ? "moved" : "moves";
			return CardBeingMoved.Title + " " + movesOrMoved + " to " + toLocationName + ".";
		}

    }
}
