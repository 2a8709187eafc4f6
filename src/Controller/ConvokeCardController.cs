/*
 * Implements a nemesis card that, when played, deals 4 damage to one chosen mage.
 */
using System.Collections.Generic;
using Handelabra.AeonsEnd.Engine.Model;
using System.Collections;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class ConvokeCardController : NemesisCardController
    {

        public ConvokeCardController(GameController gameController, NemesisCard nemesisCard) 
            : base(gameController, nemesisCard)
        {
        }

        public override IEnumerator Play()
        {
            // The damage source is NemesisController rather than this card, unlike the other
            // cards, so the damage is credited to the nemesis itself.
            IEnumerator coroutine = GameController.SelectTargetAndDealDamage(
                this, 
                this.NemesisController, 
                4, 
                (t) => t.IsMage);
            GameController.ExhaustCoroutine(coroutine);
            yield return GameController.StartCoroutine(coroutine);
        }
    }
}
