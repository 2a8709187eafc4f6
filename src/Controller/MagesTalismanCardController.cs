/*
 * When played, this relic gives its owner's mage 1 charge and then has the player pick one ally
 * mage to gain 1 charge as well. The owner's charge resolves before the selection starts.
 */
using Handelabra.AeonsEnd.Engine.Controller;
using Handelabra.AeonsEnd.Engine.Model;
using System.Collections;

namespace Handelabra.AeonsEnd.Engine.Controller
{
	public class MagesTalismanCardController : PlayerCardController
	{
        public MagesTalismanCardController(GameController gameController, PlayerCard playerCard)
            : base(gameController, playerCard)
        {
        }

        #region Override Methods
        public override IEnumerator Play()
        {
            GameAction charges = GameController.AdjustCharges(this, OwnerMageController, 1);
            IEnumerator sendCoroutine = GameController.DoAction(charges);
            GameController.ExhaustCoroutine(sendCoroutine);
            yield return GameController.StartCoroutine(sendCoroutine);

            // The candidates are the owner's allies. The owner itself is passed separately as a
            // one-item list.
            sendCoroutine = GameController.SelectMageToAdjustCharges(this, OwnerMageController.AllyMageControllers, 1, OwnerMageController.ToEnumerable());
            GameController.ExhaustCoroutine(sendCoroutine);
            yield return GameController.StartCoroutine(sendCoroutine);
        }

        #endregion
    }
}
