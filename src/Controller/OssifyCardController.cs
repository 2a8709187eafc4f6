/*
 * Blight Lord card that, when played, has the Blight Lord controller gain 3 tainted jades, using
 * each turn taker's deck as the destination.
 */
using System.Collections;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class OssifyCardController : BlightLordNemesisCardController
    {
        public OssifyCardController(GameController gameController, NemesisCard nemesisCard)
            : base(gameController, nemesisCard)
        {
        }

        public override IEnumerator Play()
        {
            // Tainted Jades gains 3 tainted jades placed into the deck.
            var coroutine = this.BlightLord.GainTaintedJades(3, 
                                                             null, 
                                                             tt => tt.Deck);
            this.GameController.ExhaustCoroutine(coroutine);
            yield return this.GameController.StartCoroutine(coroutine);
        }
    }
}
