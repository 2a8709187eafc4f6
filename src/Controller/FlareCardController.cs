using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class FlareCardController : SpellPlayerCardController
    {
        /// <summary>
        /// Three states: null means the reveal has not happened yet, and true means it has
        /// completed.
        /// </summary>
        public bool? DidRevealCardFlag
        {
            get => GetPropertyBool("DidRevealCardFlag");
            set => SetPropertyBool("DidRevealCardFlag", value);
        }

        public bool DidRevealPlayerCardFlag
        {
            // Reads as false while unset, so no bonus applies unless a reveal found a player card.
            get => GetPropertyBool("DidRevealPlayerCardFlag") ?? false;
            set => SetPropertyBool("DidRevealPlayerCardFlag", value);
        }

        public bool ShouldDiscardAfterCast
        {
            // Reads as true while unset. It carries the activation's discard decision across to
            // the cast that runs after a resume.
            get => GetPropertyBool("ShouldDiscardAfterCast") ?? true;
            set => SetPropertyBool("ShouldDiscardAfterCast", value);
        }

        public FlareCardController(GameController gameController, PlayerCard playerCard) : base(gameController, playerCard)
        {
            AddToAskList(AskType.DamageAdjustmentAmount);
            AddToAskList(AskType.CanContinueMidCoroutine);
        }

        /// <summary>
        /// Targeting stays delayed only while DidRevealCardFlag is null; once the reveal sets it,
        /// targeting happens normally. The override of HasContinuableCoroutineFinished never
        /// returns null, so .Value does not throw.
        /// </summary>
        public override bool DelayedTargeting => HasContinuableCoroutineFinished().Value;

        public override void AddTriggers()
        {
            AddDamageSourceTrigger(dd => dd.SourceSpellController == this && DidRevealPlayerCardFlag, IncreaseDamageResponse);
        }

        private IEnumerator IncreaseDamageResponse(DealDamageAction dd)
        {
            GameAction increase = GameController.AdjustDamageAmount(this, dd, 2);
            var coroutine = GameController.DoAction(increase);
            GameController.ExhaustCoroutine(coroutine);
            yield return GameController.StartCoroutine(coroutine);

            // Clearing the flag after the first boost makes the trigger's condition false, so
            // later damage from the same source is not raised again.
            DidRevealPlayerCardFlag = false;
        }

        public override int? AskForDamageAdjustmentAmount(int? damageAmount = null, SpellPlayerCardController spellToCast = null, DamageTargetController target = null,
            CastSpellActivation activation = null, bool duringCast = false, bool assumeMaximumPossible = true)
        {
            // A preview shows the +2 only after the reveal has actually found a player card.
            // Before that it falls through to the base answer.
            if(spellToCast == this && DidRevealPlayerCardFlag)
            {
                return 2;
            }
            return base.AskForDamageAdjustmentAmount(damageAmount, spellToCast, target, activation, duringCast, assumeMaximumPossible);
        }

        public override IEnumerator DelayedTargetingCast(MageController mage, List<BreachController> breaches, CastSpellActivation sourceActivation = null)
        {
            if(sourceActivation != null)
            {
                // The discard decision is captured now, because CleanupAndContinueCasting needs it
                // later when it starts the real cast.
                ShouldDiscardAfterCast = sourceActivation.WillSpellBeDiscarded();
            }

            var storedResults = new List<RevealCardsAction>();
            var revealCoroutine = this.GameController.RevealTopCardsOfLocation(this, this.TurnOrderDeck, 1, storedResults);
            this.GameController.ExhaustCoroutine(revealCoroutine);
            yield return this.GameController.StartCoroutine(revealCoroutine);

            RevealCardsAction revealResult = storedResults.FirstOrDefault();
            // If nothing was revealed, both reveal flags stay unset: targeting remains delayed and
            // no bonus is given.
            if(revealResult != null)
            {
                // this flag marks the reveal as done, which ends delayed targeting
                DidRevealCardFlag = true;

                var turnOrderCard = revealResult.CardsBeingRevealed.First() as TurnOrderCardController;
                // A nemesis card leaves DidRevealPlayerCardFlag false, so the damage is not
                // increased.
                if (turnOrderCard.TurnOrder != TurnOrder.Nemesis)
                {
                    DidRevealPlayerCardFlag = true;
                }

                GameController.AssessCardKnowledge(null, this, this.TurnOrderDeck.ToEnumerable().ToList());
                // The revealed card goes straight back into the turn order deck, so the reveal
                // only peeks at it.
                var replaceAction = this.GameController.MoveCard(this, turnOrderCard, this.TurnOrderDeck, MoveCardReason.ReturnOrReplaceCard);
                revealCoroutine = this.GameController.DoAction(replaceAction);
                this.GameController.ExhaustCoroutine(revealCoroutine);
                yield return this.GameController.StartCoroutine(revealCoroutine);
            }
        }

        public override IEnumerator Cast(MageController mage, DamageTargetController target, List<BreachController> breaches)
        {
            // Resets every flag so that the next cast of this card begins with no reveal recorded
            // and the default discard setting.
            ClearProperty("DidRevealCardFlag");
            ClearProperty("DidRevealPlayerCardFlag");
            ClearProperty("ShouldDiscardAfterCast");

            yield return null;
        }

        public override bool? HasContinuableCoroutineFinished()
        {
            // Reports finished exactly while no reveal is recorded, so a resume is only needed
            // once the reveal has happened.
            return DidRevealCardFlag == null;
        }

        public override IEnumerator ContinueMidCoroutine(BaseController subControllerToContinue = null)
        {
            if (DidRevealCardFlag != null)
            {
                // Once the reveal is recorded, resuming completes the cast instead of running the
                // base continuation.
                return CleanupAndContinueCasting();
            }

            return base.ContinueMidCoroutine(null);
        }

        public override bool ShouldRevealSourceAllowSave()
        {
            // Saving during the reveal is allowed only when the state controller is not in the
            // middle of casting.
            return !StateController.IsCasting;
        }

        private IEnumerator CleanupAndContinueCasting()
        {
            // Read into a local before the cast starts, because Cast clears this property.
            bool shouldDiscard = ShouldDiscardAfterCast;

            // put any still revealed turn order card back into the deck
            var revealedCards = from cc in GameController.RevealArea.CardControllers where cc.IsTurnOrderCard select cc;
            // Only the first turn order card found in the reveal area is returned. This covers an
            // interruption that happened before the card was put back.
            if (revealedCards.Any())
            {
                var card = revealedCards.First();
                var replaceAction = this.GameController.MoveCard(this, card, this.TurnOrderDeck, MoveCardReason.ReturnOrReplaceCard);
                var revealCoroutine = this.GameController.DoAction(replaceAction);
                this.GameController.ExhaustCoroutine(revealCoroutine);
                yield return this.GameController.StartCoroutine(revealCoroutine);
            }

            // play out the actual Flare
            var castCoroutine = this.GameController.ActivateCastSpell(this, this.MageController, this, true, null, 1, true, null, shouldDiscard);
            this.GameController.ExhaustCoroutine(castCoroutine);
            yield return this.GameController.StartCoroutine(castCoroutine);
        }
    }
}
