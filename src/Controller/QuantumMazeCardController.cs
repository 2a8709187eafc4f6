/*
 * Implements a Wayward One power card whose effect deals 5 damage to one mage that holds at least
 * one prepped spell aligned with the nemesis.
 */
using System.Collections.Generic;
using Handelabra.AeonsEnd.Engine.Model;
using System.Collections;
using System.Linq;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class QuantumMazeCardController : WaywardOneNemesisCardController
    {

        public QuantumMazeCardController(GameController gameController, NemesisCard nemesisCard) 
            : base(gameController, nemesisCard)
        {
        }

        public override IEnumerator PowerEffect()
        {
            IEnumerator coroutine = GameController.SelectTargetAndDealDamage(
                this,
                this,
                5,
                dt => dt.IsMage && dt.ToMage().PreppedSpellPlayerCardControllers.Any(s => IsSpellAligned(s, WaywardOne))
            );
            GameController.ExhaustCoroutine(coroutine);
            yield return GameController.StartCoroutine(coroutine);
        }
    }
}
