/*
 * When played, this gem gives its owner's mage 2 aether, or 4 when the play count for its
 * identifier this turn is exactly 2.
 */
using Handelabra.AeonsEnd.Engine.Controller;
using Handelabra.AeonsEnd.Engine.Model;
using System.Collections;
using System.Collections.Generic;

namespace Handelabra.AeonsEnd.Engine.Controller
{
	public class DiamondClusterCardController : GemPlayerCardController
	{
        public DiamondClusterCardController(GameController gameController, PlayerCard playerCard)
            : base(gameController, playerCard)
        {
        }

        #region Override Methods
        public override IEnumerator Play()
        {
            int aetherToGain = 2;
            // This is an exact match, so a count of 1 or 3 leaves the gain at 2, and only a count
            // of 2 raises it to 4.
            if (NumberOfTimesCardHasBeenPlayedThisTurn(Identifier) == 2)
            {
                aetherToGain += 2;
            }
            GameAction gain = GameController.GainAether(this, OwnerMageController, aetherToGain);
            IEnumerator sendCoroutine = GameController.DoAction(gain);
            GameController.ExhaustCoroutine(sendCoroutine);
            yield return GameController.StartCoroutine(sendCoroutine);
        }

        #endregion
    }
}
