/*
 * Blight Lord minion whose persistent effect deals 2 damage to Gravehold, then gains one tainted
 * jade with each turn taker's deck as the destination, and finally runs the base persistent
 * behavior.
 */
using System.Collections;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class ShardSpitterCardController : BlightLordNemesisCardController
    {
        public ShardSpitterCardController(GameController gameController, NemesisCard nemesisCard)
            : base(gameController, nemesisCard)
        {
        }

        public override IEnumerator PersistentEffect()
        {
            // At the end of the environment turn, Gravehold suffers 2 damage and Tainted Jades gains 
            //     a tainted body in the environment deck.
            var coroutine = this.GameController.DealDamage(this, this, 2, GraveholdController);
            this.GameController.ExhaustCoroutine(coroutine);
            yield return this.GameController.StartCoroutine(coroutine);

            // The mage argument is null, and the selector returns a deck rather than a hand.
            coroutine = this.BlightLord.GainTaintedJades(1, 
                                                         null, 
                                                         tt => tt.Deck);
            this.GameController.ExhaustCoroutine(coroutine);
            yield return this.GameController.StartCoroutine(coroutine);
            // Base behavior is kept last, after both of this card's own steps.
            coroutine = base.PersistentEffect();
            this.GameController.ExhaustCoroutine(coroutine);
            yield return this.GameController.StartCoroutine(coroutine);
        }
    }
}
