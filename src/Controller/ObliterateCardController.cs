/*
 * Resolves a nemesis card that unleashes twice and then punishes the mage with the most opened
 * breaches. GetMageWithMostOrLeast finds the tied leaders, and ActivateSelectTurnTaker picks one
 * of them. That mage is then offered a choice: destroy 4 cards from hand, or suffer 4 damage.
 * DestroyResponse and DamageResponse each act on the mage picked here.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class ObliterateCardController : NemesisCardController
    {
        public ObliterateCardController(GameController gameController, NemesisCard nemesisCard)
            : base(gameController, nemesisCard)
        {
            
        }

        public override IEnumerator Play()
        {
            IEnumerator coroutine;
            GameAction action = base.GameController.Unleash(this);
            coroutine = base.GameController.DoAction(action);
            base.GameController.ExhaustCoroutine(coroutine);
            yield return base.GameController.StartCoroutine(coroutine);

            action = base.GameController.Unleash(this);
            coroutine = base.GameController.DoAction(action);
            base.GameController.ExhaustCoroutine(coroutine);
            yield return base.GameController.StartCoroutine(coroutine);

            // The true argument asks for the mage with the most opened breaches, and ties can
            // return more than one mage to choose between.
            IEnumerable<MageController> mages = GameController.GetMageWithMostOrLeast(TurnTakerWithMostReason.OpenedBreaches, true);
            List<SelectTurnTakerActivation> storedResults = new List<SelectTurnTakerActivation>();
            coroutine = GameController.ActivateSelectTurnTaker(this, storedResults, mages, SelectTurnTakerReason.MostOpenedBreaches);
            GameController.ExhaustCoroutine(coroutine);
            yield return GameController.StartCoroutine(coroutine);

            TurnTakerController foundTTC = base.GetSelectedTurnTaker(storedResults);
            // When no mage is selected, nothing more happens after the unleashes.
            if (foundTTC != null)
            {
                // The selection only ever came from mage controllers, so the cast is used to reach
                // the mage's hand.
                MageController mage = foundTTC as MageController;
                List<Effect> effects = new List<Effect>();
                // This option is offered only when the hand holds at least 4 cards, so the destroy
                // can take the full count. The damage option has no condition, so at least one
                // choice is always available.
                effects.Add(new Effect(GameController, "Destroy 4 cards in hand",
                    () => DestroyResponse(mage),
                    () => mage.Hand.NumberOfCards >= 4));
                effects.Add(new Effect(GameController, "Suffer 4 damage",
                    () => DamageResponse(mage)));
                coroutine = GameController.ActivateSelectEffect(this, effects);
                GameController.ExhaustCoroutine(coroutine);
                yield return GameController.StartCoroutine(coroutine);
                    
            }
        }

        /// <summary>
        /// Four cards from the given mage's hand are picked and destroyed.
        /// </summary>
        private IEnumerator DestroyResponse(MageController targetMage)
        {
            IEnumerator coroutine = GameController.SelectAndDestroyCardsFromHand(this, targetMage, null, 4);
            GameController.ExhaustCoroutine(coroutine);
            yield return GameController.StartCoroutine(coroutine);
        }

        private IEnumerator DamageResponse(MageController targetMage)
        {
            IEnumerator coroutine = GameController.DealDamage(this, this, 4, targetMage);
            GameController.ExhaustCoroutine(coroutine);
            yield return GameController.StartCoroutine(coroutine);
        }

    }
}
