/*
 * Blight Lord card that, when played, has the Blight Lord controller gain 2 tainted jades with
 * each turn taker's hand as the destination.
 */
using System.Collections;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class VitrifyCardController : BlightLordNemesisCardController
    {
        public VitrifyCardController(GameController gameController, NemesisCard nemesisCard)
            : base(gameController, nemesisCard)
        {
        }

        public override IEnumerator Play()
        {
            // Tainted Jades gains 2 tainted body in each player's hand.
            var coroutine = this.BlightLord.GainTaintedJades(2, 
                                                             null, 
                                                             tt => tt.ToMage().Hand);
            this.GameController.ExhaustCoroutine(coroutine);
            yield return this.GameController.StartCoroutine(coroutine);
        }
    }
}
