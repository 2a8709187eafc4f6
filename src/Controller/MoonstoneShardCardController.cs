/*
 * When played, this gem gives its owner's mage 1 aether of type Gem. It builds a GainAether action
 * and runs it through the same DoAction, ExhaustCoroutine and StartCoroutine sequence as the other
 * cards.
 */
using Handelabra.AeonsEnd.Engine.Controller;
using Handelabra.AeonsEnd.Engine.Model;
using System.Collections;
using System.Collections.Generic;

namespace Handelabra.AeonsEnd.Engine.Controller
{
	public class MoonstoneShardCardController : GemPlayerCardController
	{
        public MoonstoneShardCardController(GameController gameController, PlayerCard playerCard)
            : base(gameController, playerCard)
        {
        }

        #region Override Methods
        public override IEnumerator Play()
        {
            // Unlike the untyped aether gains on other cards, this one passes AetherType.Gem.
            GameAction gainAether = GameController.GainAether(this, OwnerMageController, 1, AetherType.Gem);
            IEnumerator sendCoroutine = GameController.DoAction(gainAether);
            GameController.ExhaustCoroutine(sendCoroutine);
            yield return GameController.StartCoroutine(sendCoroutine);
        }
        #endregion
    }
}
