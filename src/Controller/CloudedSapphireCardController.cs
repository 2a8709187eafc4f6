/*
 * Implements a gem card whose play gives one ally of its owner 1 charge, depending on how many
 * times this card's identifier has been played this turn.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.AeonsEnd.Engine.Model;
using Handelabra.AeonsEnd.Engine.Controller;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class CloudedSapphireCardController : GemPlayerCardController
    {
        public CloudedSapphireCardController(GameController gameController, PlayerCard playerCard)
            : base(gameController, playerCard)
        {
        }

        /// <summary>
        /// The charge is granted only when the play count for this identifier is exactly one, so a
        /// second or later play in the same turn grants nothing.
        /// </summary>
        public override IEnumerator Play()
        {
            // "If this card has been played once this turn..."
            if(NumberOfTimesCardHasBeenPlayedThisTurn(Identifier) == 1)
            {
                // "...an ally gains 1 charge."
                IEnumerator discardChargeCoroutine = GameController.SelectMageToAdjustCharges(this, OwnerMageController.AllyMageControllers, 1, null);
                GameController.ExhaustCoroutine(discardChargeCoroutine);
                yield return GameController.StartCoroutine(discardChargeCoroutine);
            }
        }
    }
}
