/*
 * Defines a spell that adds 2 damage for each card sitting in a breach numbered one above or below
 * its own. The trigger measures from the first breach the spell was cast from, while the preview
 * ask measures from the breach currently holding the spell; both count through
 * GetNumberOfAdjacentPreppedSpells.
 */
using Handelabra.AeonsEnd.Engine.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.AeonsEnd.Engine.Controller
{
	public class ChaosArcCardController : SpellPlayerCardController
	{
		public ChaosArcCardController(GameController gameController, PlayerCard playerCard)
			: base(gameController, playerCard)
		{
            AddToAskList(AskType.DamageAdjustmentAmount);
        }

        public override void AddTriggers()
        {
            AddDamageSourceTrigger(
                dd => dd.SourceSpellController == this,
                dd => IncreaseDamageResponse(dd, dd.SourceCastSpellAction.CastingBreaches.First())
                );

        }

        private IEnumerator IncreaseDamageResponse(DealDamageAction dd, BreachController castingBreach)
        {
            // Example: one card each in breaches 1 and 3 around casting breach 2 gives 2 * 2 = 4
            // extra damage.
            int damage = GetNumberOfAdjacentPreppedSpells(castingBreach) * 2;
            IEnumerator coroutine = this.GameController.DoAction(this.GameController.AdjustDamageAmount(this, dd, damage));
            GameController.ExhaustCoroutine(coroutine);
            yield return GameController.StartCoroutine(coroutine);
        }

        public override int? AskForDamageAdjustmentAmount(int? damageAmount = default, SpellPlayerCardController spellToCast = null, DamageTargetController target = null, CastSpellActivation activation = null, bool duringCast = false, bool assumeMaximumPossible = true)
        {
            if (spellToCast == this)
            {
                return GetNumberOfAdjacentPreppedSpells(spellToCast.OwnerBreachController) * 2;
            }
            return base.AskForDamageAdjustmentAmount(damageAmount, spellToCast, target, activation, duringCast, assumeMaximumPossible);
        }

        private int GetNumberOfAdjacentPreppedSpells(BreachController breach)
        {
            if (breach != null && breach.OwnerLocation != null)
            {
                // Counts card controllers, not breaches, so two cards in one neighbouring breach
                // count twice; a null breach or owner location gives 0.
                return (breach.OwnerLocation.CardControllersInSubLocations.Where(cc => cc.OwnerLocationController.IsBreach && (cc.OwnerLocationController.ToBreach().Number == breach.Number + 1 || cc.OwnerLocationController.ToBreach().Number == breach.Number - 1)).Count());
            }

            return 0;
        }
    }
}
