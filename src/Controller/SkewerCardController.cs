/*
 * Implements a nemesis card that, when played, unleashes and then deals 3 damage to a chosen mage.
 * That mage then draws 1 card. The damage call fills a results list, which the draw reads to find
 * the target.
 */
using System.Collections.Generic;
using Handelabra.AeonsEnd.Engine.Model;
using System.Collections;
using System.Linq;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class SkewerCardController : NemesisCardController
    {

        public SkewerCardController(GameController gameController, NemesisCard nemesisCard) 
            : base(gameController, nemesisCard)
        {
        }

        public override IEnumerator Play()
        {
            var gameAction = GameController.Unleash(this);
            IEnumerator coroutine = GameController.DoAction(gameAction, true, true);
            GameController.ExhaustCoroutine(coroutine);
            yield return GameController.StartCoroutine(coroutine);

            // The target selection is saved here so that the draw can be given to the same mage
            // that was damaged.
            List<SelectTargetActivation> storedResults = new List<SelectTargetActivation>();
            coroutine = GameController.SelectTargetAndDealDamage(
                this,
                this,
                3,
                (dt) => dt.IsMage,
                SelectTargetReason.PlayerToSufferDamage,
                storedResults);
            GameController.ExhaustCoroutine(coroutine);
            yield return GameController.StartCoroutine(coroutine);

            SelectTargetActivation selectedTarget = storedResults.FirstOrDefault();
            // The draw happens only if a target was recorded and it is a MageController. Otherwise
            // the card ends after the damage.
            if (selectedTarget != null && selectedTarget.SelectedTarget is MageController)
            {
                MageController mage = (selectedTarget.SelectedTarget as MageController);
                coroutine = GameController.DrawCards(this, mage, 1);
                GameController.ExhaustCoroutine(coroutine);
                yield return GameController.StartCoroutine(coroutine);
            }
        }
    }
}
