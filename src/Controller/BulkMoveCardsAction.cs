/*
 * Moves a set of cards into one destination in a single step. For each card that is in a hand,
 * pending play or prep activations that refer to it are deactivated first. Every card is then
 * removed from its current location, and all of them are added to the destination together, after
 * which card knowledge may be reassessed. After the action, moved cards now in the acting mage's
 * hand during the main state are prepped if they are spells and played otherwise.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.AeonsEnd.Engine.Controller
{
	public class BulkMoveCardsAction : GameAction
	{
		public IEnumerable<CardController> CardsBeingMoved { get; protected set; }
		public MoveCardReason MoveCardReason { get; private set; }
		public LocationController ToLocationController { get; protected set; }
        /// <summary>
        /// Taken from the first card's location when the action is built, so for cards from several
        /// places it names only that first card's origin. It is null for an empty set.
        /// </summary>
        public LocationController FromLocationController { get; protected set; }

        public override bool UsesAfterAction { get { return true; } }
        /// <summary>
        /// When false, DoAction skips the call to GameController.AssessCardKnowledge.
        /// </summary>
        public bool ShouldAssessCardKnowledge { get; protected set; }

		/// <summary>
		/// CardsBeingMoved stores the passed sequence itself. DoAction, AfterAction and both string
		/// methods each enumerate it again.
		/// </summary>
		public BulkMoveCardsAction( GameController gameController, BaseController source, IEnumerable<CardController> cardControllers, LocationController toLocationController, MoveCardReason reason, int? index = null, bool shouldAssessCardKnowledge = true ) : base( gameController, source )
		{
            this.CardsBeingMoved = cardControllers;
            this.ToLocationController = toLocationController;
            this.FromLocationController = cardControllers.FirstOrDefault()?.OwnerLocationController;
            this.MoveCardReason = reason;
            this.ShouldAssessCardKnowledge = shouldAssessCardKnowledge;
        }

		public override void DoAction()
        {
            foreach (CardController card in this.CardsBeingMoved)
            {
                // This is checked before removal, so it reflects where the card was before the
                // move.
                if (card.IsInHand)
                {
                    // actually deactivate any prepped spells or resolving cards that belong to the player card being moved
                    IEnumerable<Activation> resolvingCardActivations = from a in this.GameController.Activations where a is PlayCardActivation where (a as PlayCardActivation).PlayerCardToPlay == card select a;
                    IEnumerable<Activation> prepSpellActivations = from a in this.GameController.Activations where a is PrepSpellActivation where (a as PrepSpellActivation).SpellToPrep == card select a;
                    // Union merges both query results without duplicates, so a single Deactivate
                    // call covers every matching activation.
                    IEnumerable<Activation> prepedSpellActivations = resolvingCardActivations.Union(prepSpellActivations);
                    if (prepedSpellActivations.Any()) this.GameController.Deactivate(this, prepedSpellActivations);
                }

                // Removal uses each card's own current location rather than
                // FromLocationController.
                card.OwnerLocationController.Location.RemoveCard(card.Card);
            }

            // All cards are added in one call, and only after every removal has finished.
            this.ToLocationController.Location.AddCards(this.CardsBeingMoved.Select(cc => cc.Card));

            if (this.ShouldAssessCardKnowledge)
            {
                // Walks the source chain and takes the last entry that is not an Activation as the
                // owner for knowledge assessment. The result is null when every source is an
                // Activation.
                BaseController playStackOwner = this.GetSourcesRecursive().Where(bc => !(bc is Activation)).LastOrDefault();
                this.GameController.AssessCardKnowledge(this, playStackOwner);
            }
        }

		public override IEnumerator AfterAction()
		{
            // IsInHand is read after the move here, so this picks cards whose destination is a
            // hand owned by the mage this action is attributed to.
            IEnumerable<CardController> playCardsInHand = from c in this.CardsBeingMoved where c.IsInHand && c.OwnerLocationController.OwnerMageController == this.MageController select c;
            // Outside the main state, the moved cards stay in hand and no play or prep is started.
            if (playCardsInHand.Any() && this.GameController.IsCurrentState( StateType.Main ))
            {
                foreach (CardController card in playCardsInHand)
                {
                    if (card.IsPlayerCard)
                    {
                        PlayerCardController p = card as PlayerCardController;
                        // Spells are prepped through an activation call that is not awaited. Other
                        // player cards are played through a coroutine that finishes before the
                        // next card is handled.
                        if (p.IsSpell)
                        {
                            this.GameController.ActivatePrepSpell(this, p as SpellPlayerCardController);
                        }
                        else
                        {
                            IEnumerator playCardCoroutine = this.GameController.ActivatePlayCards(this, p.ToEnumerable(), false, isOptional: false);
                            this.GameController.ExhaustCoroutine(playCardCoroutine);
                            yield return this.GameController.StartCoroutine(playCardCoroutine);
                        }
                    }
                }
            }
        }

        public override string ToString()
        {
            // Null locations print as "null" instead of failing.
            string toLocationString = this.ToLocationController?.Title ?? "null";
            string fromLocationString = this.FromLocationController?.Title ?? "null";
            return "[" + GetType().Name + ": Cards=" + CardsBeingMoved.Select(cc => cc.Identifier).ToRecursiveString(", ") + ", From=" + fromLocationString + ", To=" + toLocationString + "]";
        }
        public override string ToFriendlyString(bool past)
        {
            string toLocationString = this.ToLocationController.Title ?? "";
            int numberOfCards = this.CardsBeingMoved.Count();
            string cardString = numberOfCards.ToString_SingularOrPlural("card", "cards");
            string verbString = "moved";
            if(!past)
            {
                // The argument order is reversed from the noun call, so one card gives "moves" and
                // any other count gives "move", to agree with the subject.
                verbString = numberOfCards.ToString_SingularOrPlural("moves", "move");
            }
            return $"{this.CardsBeingMoved.Count()} {cardString} {verbString} to {toLocationString}.";
        }
    }
}
