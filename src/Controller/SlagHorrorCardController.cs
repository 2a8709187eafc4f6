/*
 * Blight Lord minion whose persistent effect lets one mage be chosen to gain two tainted jades,
 * then runs the nemesis unique action once, then the base persistent behavior. The choice is made
 * through SelectTurnTakersAndDoAction, which calls GainJadeResponse with the chosen turn taker
 * converted to a mage.
 */
using System.Collections;
using Handelabra.AeonsEnd.Engine.Model;
using System.Linq;
using System.Collections.Generic;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class SlagHorrorCardController : BlightLordNemesisCardController
    {
        public SlagHorrorCardController(GameController gameController, NemesisCard nemesisCard)
            : base(gameController, nemesisCard)
        {
        }

        public override IEnumerator PersistentEffect()
        {
            // Select a player. Tainted Jades gains two tainted jades for that player.
            // Advance the taint track.

            var coroutine = this.GameController.SelectTurnTakersAndDoAction(this, this.MageControllers.ToList<TurnTakerController>(), tt => this.GainJadeResponse(tt.ToMage()), SelectTurnTakerReason.GainCard, null, 1);
            this.GameController.ExhaustCoroutine(coroutine);
            yield return this.GameController.StartCoroutine(coroutine);

            var action = this.GameController.NemesisUniqueAction(this, 1);

            coroutine = this.GameController.DoAction(action);
            this.GameController.ExhaustCoroutine(coroutine);
            yield return this.GameController.StartCoroutine(coroutine);
            coroutine = base.PersistentEffect();
            this.GameController.ExhaustCoroutine(coroutine);
            yield return this.GameController.StartCoroutine(coroutine);
        }

        private IEnumerator GainJadeResponse(MageController mage)
        {
            // Unlike the other jade calls here, no location selector is passed, so the destination
            // is left to GainTaintedJades.
            var coroutine = this.BlightLord.GainTaintedJades(2, mage);
            this.GameController.ExhaustCoroutine(coroutine);
            yield return this.GameController.StartCoroutine(coroutine);
        }
    }
}
