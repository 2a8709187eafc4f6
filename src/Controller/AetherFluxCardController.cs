/*
 * Implements a Wayward One power card whose effect deals 7 damage to one chosen mage, and only
 * mages holding enough spells not aligned with the nemesis can be picked.
 */
using System;
using System.Collections.Generic;
using Handelabra.AeonsEnd.Engine.Model;
using System.Collections;
using System.Linq;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class AetherFluxCardController : WaywardOneNemesisCardController
    {

        public AetherFluxCardController(GameController gameController, NemesisCard nemesisCard) 
            : base(gameController, nemesisCard)
        {
        }


        public override IEnumerator PowerEffect()
        {
            IEnumerator coroutine = GameController.SelectTargetAndDealDamage(
                this,
                this,
                7,
                (dt) => dt.IsMage && 
                    !((dt.ToMage().PreppedSpellPlayerCardControllers.Where(s => !IsSpellAligned(s, WaywardOne)).Count()) < 2)
            );
            GameController.ExhaustCoroutine(coroutine);
            yield return GameController.StartCoroutine(coroutine);
        }
    }
}
