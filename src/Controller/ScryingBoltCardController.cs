/*
 * Casts a spell that can spend one of the casting mage's charges to reveal the top two cards of
 * the nemesis deck. The mage picks one of them, and then the other card is put back on the deck
 * first and the picked card after it. MageCastingFlag holds the casting mage's identifier from
 * just after the charge is spent until the cards are back. If the cast is interrupted,
 * ContinueMidCoroutine looks the mage up by that identifier, collects the cards from the reveal
 * area, reveals them again and repeats the selection.
 */
using Handelabra.AeonsEnd.Engine.Model;
using System.Collections;

using System.Collections.Generic;

using System.Linq;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class ScryingBoltCardController : SpellPlayerCardController
    {
        /// <summary>
        /// Null means no selection is pending, so HasContinuableCoroutineFinished reports finished.
        /// </summary>
        private string MageCastingFlag
        {
            get => GetPropertyString("MageCastingFlag");
            set => SetPropertyString("MageCastingFlag", value);
        }

        public ScryingBoltCardController(GameController gameController, PlayerCard playerCard) : base(gameController, playerCard)
        {
            AddToAskList(AskType.CanContinueMidCoroutine);
        }

        public override bool? HasContinuableCoroutineFinished()
        {
            return MageCastingFlag == null;
        }

        public override IEnumerator Cast(MageController mageController, DamageTargetController damageTarget, List<BreachController> breaches)
        {
            IEnumerator spellCoroutine;
            // With zero charges nothing is revealed. The cast only clears the flag.
            if(mageController.Charges > 0)
            {
                var storedResults = new List<SpendChargesActivation>();
                spellCoroutine = this.GameController.ActivateSpendCharges(this, mageController, 1, true, storedResults, true);
                this.GameController.ExhaustCoroutine(spellCoroutine);
                yield return this.GameController.StartCoroutine(spellCoroutine);
                // The reveal happens only if the stored results show that a charge was actually
                // spent. Declining to spend ends the cast here.
                if (DidSpendCharges(storedResults))
                {
                    // make note that this mage's in the middle of casting
                    MageCastingFlag = mageController.Identifier;

                    // reveal nemesis cards
                    var storedReveals = new List<RevealCardsAction>();
                    spellCoroutine = GameController.RevealTopCardsOfLocation(this, GameController.NemesisController.Deck, 2, storedReveals, true, true);
                    GameController.ExhaustCoroutine(spellCoroutine);
                    yield return GameController.StartCoroutine(spellCoroutine);

                    // Flattens every revealed card from all stored reveal actions into a single
                    // list for the selection.
                    var revealedCards = (from s in storedReveals
                                         from c in s.CardsBeingRevealed
                                         select c).ToList();

                    spellCoroutine = SelectAndReturnCards(mageController, revealedCards, false);
                    GameController.ExhaustCoroutine(spellCoroutine);
                    yield return GameController.StartCoroutine(spellCoroutine);
                }
            }

            ClearProperty("MageCastingFlag");
        }

        private IEnumerator SelectAndReturnCards(MageController startingMageController, List<CardController> revealedCards, bool revealAgain)
        {
            // reveal card, this time for selection
            if(revealAgain)
            {
                var revealAction = GameController.RevealCards(this, revealedCards, true, true);
                IEnumerator revealCoroutine = GameController.DoAction(revealAction);
                GameController.ExhaustCoroutine(revealCoroutine);
                yield return GameController.StartCoroutine(revealCoroutine);
            }
            
            // present mage with choice of which card to keep
            IEnumerator spellCoroutine;
            var storedReturns = new List<SelectCardActivation>();
            // Only the casting mage is allowed to make this selection.
            spellCoroutine = GameController.ActivateSelectCard(this, storedReturns, revealedCards, SelectCardReason.ReturnToDeck, new MageController[] { startingMageController });
            GameController.ExhaustCoroutine(spellCoroutine);
            yield return GameController.StartCoroutine(spellCoroutine);
            var returnedCard = GetSelectedCard(storedReturns);

            // return the other card first, then the chosen card
            if (returnedCard != null)
            {
                // This is null when only one card was revealed. In that case only the selected
                // card is moved.
                var placeOnTopCard = (from c in revealedCards where c != returnedCard select c).FirstOrDefault();
                if (placeOnTopCard != null)
                {
                    GameAction placeOnTopAction = GameController.MoveCard(this, placeOnTopCard, GameController.NemesisController.Deck, MoveCardReason.ReturnOrReplaceCard);
                    spellCoroutine = GameController.DoAction(placeOnTopAction);
                    GameController.ExhaustCoroutine(spellCoroutine);
                    yield return GameController.StartCoroutine(spellCoroutine);
                }

                GameAction returnCardAction = GameController.MoveCard(this, returnedCard, GameController.NemesisController.Deck, MoveCardReason.ReturnOrReplaceCard);
                spellCoroutine = GameController.DoAction(returnCardAction);
                GameController.ExhaustCoroutine(spellCoroutine);
                yield return GameController.StartCoroutine(spellCoroutine);
            }
            // On the resume path Cast is not running, so this clear is the only one that happens
            // for that path.
            ClearProperty("MageCastingFlag");
        }

        public override IEnumerator ContinueMidCoroutine(BaseController subControllerToContinue = null)
        {
            if(MageCastingFlag != null)
            {
                var mage = FindMageController(m => m.Identifier == MageCastingFlag);
                // Takes every card in the reveal area, in reverse order, as the cards to choose
                // between.
                var revealedCards = GameController.RevealArea.CardControllers.Reverse().ToList();
                return SelectAndReturnCards(mage, revealedCards, true);
            }

            return base.ContinueMidCoroutine(null);
        }
    }
}
