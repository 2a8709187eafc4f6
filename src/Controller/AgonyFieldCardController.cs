/*
 * Implements a nemesis power card with a discard condition and a power effect. To discard it, a
 * mage destroys a hand card costing 2 or more. When the power resolves, it unleashes, then a mage
 * with a large enough hand discards 3 cards and draws 1.
 */
using System.Collections.Generic;
using Handelabra.AeonsEnd.Engine.Model;
using System.Collections;
using System.Linq;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class AgonyFieldCardController : NemesisCardController
    {

        public AgonyFieldCardController(GameController gameController, NemesisCard nemesisCard) 
            : base(gameController, nemesisCard)
        {

        }

        public override bool CanResolveToDiscardEffect(MageController mageResolvingEffect)
        {
            // This check keeps ToDiscardEffect from running when the mage has no hand card costing
            // at least 2 to offer.
            return mageResolvingEffect.Hand.NumberOfCards > 0 && mageResolvingEffect.Hand.PlayerCardControllers.Any(cc => cc.Cost >= 2);
        }

        public override IEnumerator ToDiscardEffect(MageController mageResolvingEffect)
        {
            IEnumerable<PlayerCardController> validDestructionTargets =
                                from c in mageResolvingEffect.Hand.PlayerCardControllers
                                where c.Cost >= 2
                                select c;

            // The selection is returned through this list, so the destroy step below can read it
            // after the coroutine finishes.
            var destroyCard_storedResults = new List<SelectCardActivation>();
            IEnumerator coroutine = GameController.ActivateSelectCard(this,
                destroyCard_storedResults,
                validDestructionTargets,
                SelectCardReason.DestroyCard,
                mageResolvingEffect.ToEnumerable(),
                false);
            GameController.ExhaustCoroutine(coroutine);
            yield return GameController.StartCoroutine(coroutine);

            CardController destructionTarget = GetSelectedCard(destroyCard_storedResults, 0);

            // A null selection skips the destroy, so nothing is removed when no card was chosen.
            if (destructionTarget != null)
            {
                var gameAction =
                    GameController.DestroyCard(this,
                        destructionTarget,
                        MageController);
                coroutine = GameController.DoAction(gameAction, true, true);
                GameController.ExhaustCoroutine(coroutine);
                yield return GameController.StartCoroutine(coroutine);
            }
        }

        public override IEnumerator PowerEffect()
        {
            // The unleash runs to completion before any mage is chosen, so its results are already
            // in place for that choice.
            var gameAction = GameController.Unleash(this);
            IEnumerator coroutine = GameController.DoAction(gameAction, true, true);
            GameController.ExhaustCoroutine(coroutine);
            yield return GameController.StartCoroutine(coroutine);

            List<MageController> validMageTargets = new List<MageController>();
            // This lowers the hand-size threshold from 3 to 0 and stops at the first one any mage
            // meets. It prefers mages holding 3 or more cards, and otherwise the mages with the
            // fullest hands below 3. With hands of 1 and 2, i=3 finds none and i=2 selects only
            // the second mage. With hands of 5 and 3, both qualify at i=3. At i=0 every mage
            // qualifies.
            for (int i = 3; i >= 0; i--)
            {
                validMageTargets =
                    (from m in GameController.MageControllers
                     where m.Hand.NumberOfCards >= i
                     select m).ToList();
                if (validMageTargets.Any()) break;
            }

            List<SelectTurnTakerActivation> storedResults = new List<SelectTurnTakerActivation>();
            coroutine = GameController.ActivateSelectTurnTaker(this,
                storedResults,
                validMageTargets,
                SelectTurnTakerReason.DiscardCards);
            GameController.ExhaustCoroutine(coroutine);
            yield return GameController.StartCoroutine(coroutine);

            var mage = GetSelectedTurnTaker(storedResults);
            // Nothing is discarded or drawn unless a mage was selected.
            if (mage != null)
            {
                coroutine = GameController.SelectAndDiscardCardsFromHand(
                    this,
                    mage as MageController,
                    null,
                    3,
                    new List<MageController> { mage as MageController });
                GameController.ExhaustCoroutine(coroutine);
                yield return GameController.StartCoroutine(coroutine);

                // The draw follows the discard, so the card drawn cannot be one of the 3 just
                // discarded.
                coroutine = GameController.DrawCards(this, mage as MageController, 1);
                GameController.ExhaustCoroutine(coroutine);
                yield return GameController.StartCoroutine(coroutine);
            }
        }
    }
}
