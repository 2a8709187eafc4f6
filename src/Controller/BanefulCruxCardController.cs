/*
 * Defines a nemesis card's two effects: a discard effect a mage may resolve instead, and a power
 * effect. CanResolveToDiscardEffect gates ToDiscardEffect, and both apply the same cost rule, so
 * the discard is offered only when it can be paid in full. PowerEffect runs two unleashes and then
 * deals 3 damage to Gravehold, one after another.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.AeonsEnd.Engine.Model;
using Handelabra;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class BanefulCruxCardController : NemesisCardController
    {
        public BanefulCruxCardController(GameController gameController, NemesisCard nemesisCard)
            : base(gameController, nemesisCard)
        {
            
        }

        public override bool CanResolveToDiscardEffect(MageController mageResolvingEffect)
        {
            // True only when at least two cards in hand cost 4 or more, which matches the two
            // cards ToDiscardEffect asks for. For example, a hand costing 5, 4 and 2 gives a count
            // of 2 and returns true, while 5, 3 and 2 returns false.
            return mageResolvingEffect.Hand.PlayerCardControllers.Where(pcc => pcc.Cost >= 4).Count() > 1;
        }

        public override IEnumerator ToDiscardEffect(MageController mageResolvingEffect)
        {
            // Only player cards costing 4 or more can be picked for the two discards, the same
            // rule CanResolveToDiscardEffect counts.
            IEnumerator coroutine = base.GameController.SelectAndDiscardCardsFromHand(this, mageResolvingEffect,
                null, 2, null, false, (CardController cc) =>
                    cc is PlayerCardController && (cc as PlayerCardController).Cost >= 4
            );
            base.GameController.ExhaustCoroutine(coroutine);
            yield return base.GameController.StartCoroutine(coroutine);
        }

        public override IEnumerator PowerEffect()
        {
            GameAction action = base.GameController.Unleash(this);
            IEnumerator coroutine = base.GameController.DoAction(action);
            base.GameController.ExhaustCoroutine(coroutine);
            yield return base.GameController.StartCoroutine(coroutine);

            // The action is rebuilt here rather than reused, so the second unleash is its own
            // action.
            action = base.GameController.Unleash(this);
            coroutine = base.GameController.DoAction(action);
            base.GameController.ExhaustCoroutine(coroutine);
            yield return base.GameController.StartCoroutine(coroutine);

            coroutine = base.GameController.DealDamage(this, this, 3, base.GraveholdController);
            base.GameController.ExhaustCoroutine(coroutine);
            yield return base.GameController.StartCoroutine(coroutine);
        }
    }
}
