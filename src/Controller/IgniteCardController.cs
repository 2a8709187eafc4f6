/*
 * Implements a spell whose cast lets one ally of the card's mage gain 1 charge.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.AeonsEnd.Engine.Model;
using Handelabra.AeonsEnd.Engine.Controller;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class IgniteCardController : SpellPlayerCardController
    {
        public IgniteCardController(GameController gameController, PlayerCard playerCard)
            : base(gameController, playerCard)
        {
        }

        public override IEnumerator Cast(MageController mage, DamageTargetController target, List<BreachController> breaches)
        {
            // The ally list is read from this card's MageController property rather than from the
            // mage argument, and DecisionMakers is passed to the selection.
            IEnumerator coroutine = GameController.SelectMageToAdjustCharges(this, MageController.AllyMageControllers, 1, DecisionMakers);
            GameController.ExhaustCoroutine(coroutine);
            yield return GameController.StartCoroutine(coroutine);
        }
    }
}
