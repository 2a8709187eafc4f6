/*
 * Implements a nemesis power card that a mage can discard by spending 6 aether. When its power
 * resolves, it unleashes twice in a row.
 */
using System.Collections.Generic;
using Handelabra.AeonsEnd.Engine.Model;
using System.Collections;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class EyeOfNothingCardController : NemesisCardController
    {

        public EyeOfNothingCardController(GameController gameController, NemesisCard nemesisCard) 
            : base(gameController, nemesisCard)
        {

        }

        public override bool CanResolveToDiscardEffect(MageController mageResolvingEffect)
        {
            // This only counts unrestricted aether, which ensures ToDiscardEffect can always pay
            // the full 6.
            return mageResolvingEffect.AetherUnrestricted >= 6;
        }

        public override IEnumerator ToDiscardEffect(MageController mageResolvingEffect)
        {
            // The spend is tagged as DiscardPowerCard aether, which marks the payment as spending
            // aimed at discarding a power card.
            var gameAction = GameController.SpendAether(this,
                mageResolvingEffect,
                6,
                AetherType.DiscardPowerCard.ToEnumerable());
            IEnumerator coroutine = GameController.DoAction(gameAction, true, true);
            GameController.ExhaustCoroutine(coroutine);
            yield return GameController.StartCoroutine(coroutine);
        }

        public override IEnumerator PowerEffect()
        {
            var gameAction = GameController.Unleash(this);
            IEnumerator coroutine = GameController.DoAction(gameAction, true, true);
            GameController.ExhaustCoroutine(coroutine);
            yield return GameController.StartCoroutine(coroutine);

            // The second unleash starts only after the first has fully completed.
            gameAction = GameController.Unleash(this);
            coroutine = GameController.DoAction(gameAction, true, true);
            GameController.ExhaustCoroutine(coroutine);
            yield return GameController.StartCoroutine(coroutine);
        }
    }
}
