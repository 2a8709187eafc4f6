/*
 * Resolves a nemesis card that makes the players choose one of two outcomes. Play wraps each
 * outcome in an Effect and hands both to ActivateSelectEffect. UnleashChargeResponse unleashes
 * twice and then lets a mage gain 2 charges. GraveholdResponse deals 4 damage to Gravehold.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class DecimateCardController : NemesisCardController
    {
        public DecimateCardController(GameController gameController, NemesisCard nemesisCard)
            : base(gameController, nemesisCard)
        {
            
        }

        public override IEnumerator Play()
        {
            // The last lambda is the availability check for this option: it applies only while at
            // least one mage can gain charges. The Gravehold option has no such check.
            Effect unleashCharge = new Effect(GameController, "Unleash twice and any player gains 2 charges",
                () => UnleashChargeResponse(), () => MageControllers.Any(m => m.CanGainCharges));
            Effect gravehold = new Effect(GameController, "Gravehold suffers 4 damage",
                () => GraveholdResponse());

            IEnumerator coroutine = GameController.ActivateSelectEffect(this, new Effect[] { unleashCharge, gravehold });
            GameController.ExhaustCoroutine(coroutine);
            yield return GameController.StartCoroutine(coroutine);
        }

        /// <summary>
        /// Both unleashes finish before the charge step starts, because each coroutine is yielded
        /// before the next one is built.
        /// </summary>
        private IEnumerator UnleashChargeResponse()
        {
            GameAction action = GameController.Unleash(this);
            IEnumerator coroutine = GameController.DoAction(action);
            GameController.ExhaustCoroutine(coroutine);
            yield return GameController.StartCoroutine(coroutine);
            action = GameController.Unleash(this);
            coroutine = GameController.DoAction(action);
            GameController.ExhaustCoroutine(coroutine);
            yield return GameController.StartCoroutine(coroutine);
            // A mage is chosen from all the mages, and that mage's charges are adjusted by 2.
            coroutine = GameController.SelectMageToAdjustCharges(this, MageControllers, 2, null);
            GameController.ExhaustCoroutine(coroutine);
            yield return GameController.StartCoroutine(coroutine);
        }

        private IEnumerator GraveholdResponse()
        {
            IEnumerator coroutine = GameController.DealDamage(this, this, 4, GraveholdController);
            GameController.ExhaustCoroutine(coroutine);
            yield return GameController.StartCoroutine(coroutine);
        }
    }
}
