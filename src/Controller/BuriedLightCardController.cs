/*
 * Gives the casting mage 1 aether when this spell is cast. It builds a GameAction, turns it into a
 * coroutine with DoAction, passes that to ExhaustCoroutine and then yields StartCoroutine.
 */
using Handelabra.AeonsEnd.Engine.Controller;
using Handelabra.AeonsEnd.Engine.Model;
using System.Collections;
using System.Collections.Generic;

namespace Handelabra.AeonsEnd.Engine.Controller
{
	public class BuriedLightCardController : SpellPlayerCardController
	{
        public BuriedLightCardController(GameController gameController, PlayerCard playerCard)
            : base(gameController, playerCard)
        {
        }

        #region Override Methods
        public override IEnumerator Cast(MageController mage, DamageTargetController target, List<BreachController> breaches)
        {
            // The target and breaches arguments are not used, and no aether type is passed to this
            // gain.
            GameAction gain = GameController.GainAether(this, mage, 1);
            IEnumerator sendCoroutine = GameController.DoAction(gain);
            GameController.ExhaustCoroutine(sendCoroutine);
            yield return GameController.StartCoroutine(sendCoroutine);
        }
        #endregion
    }
}
