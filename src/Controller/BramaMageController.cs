/*
 * Gives this mage an ability that lets the players select a mage to gain 4 life, and waits for
 * that selection coroutine to finish before the ability ends.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class BramaMageController : MageController
    {
        public BramaMageController(GameController gameController, Model.Mage mage) : base(gameController, mage)
        {
        }

        public override IEnumerator UseAbility()
        {
            IEnumerator c = GameController.SelectMageToGainLife(this, 4);
            GameController.ExhaustCoroutine(c);
            yield return GameController.StartCoroutine(c);
        }
    }
}
