/*
 * Defines a spell that focuses one of its mage's cheapest closed breaches when cast, and adds 1 to
 * its own damage when every one of the mage's breaches is open. FindLowestFocusCostBreaches serves
 * both Cast, which picks the first of any tied breaches, and the damage preview in
 * AskForDamageAdjustmentAmount. The preview answers through the ask list registered in the
 * constructor, while the dealt +1 comes from the damage trigger.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.AeonsEnd.Engine.Model;
using System.Collections;

namespace Handelabra.AeonsEnd.Engine.Controller
{
	public class AmplifyVisionCardController : SpellPlayerCardController
	{
		public AmplifyVisionCardController(GameController gameController, PlayerCard playerCard)
			: base(gameController, playerCard)
		{
            this.GameController.AddToAskList(AskType.DamageAdjustmentAmount, this);
        }

		public override bool ShouldCastBeforeDamage
		{
			get
			{
				return true;
			}
		}

		public override IEnumerator Cast(MageController mage, DamageTargetController target, List<BreachController> breaches)
		{
            // find our breach(es) with the lowest focus cost and focus just one
            BreachController lowestCostBreach = FindLowestFocusCostBreaches().FirstOrDefault();

            // The filter admits a single breach: with closed breaches costing 4, 2 and 2, only the
            // first of the two 2s can be chosen.
            IEnumerator coroutine = GameController.SelectAndFocusBreach(this, b => b == lowestCostBreach);
            GameController.ExhaustCoroutine(coroutine);
            yield return GameController.StartCoroutine(coroutine);

        }


        /// <summary>
        /// Returns every closed breach whose FocusOrOpenCost equals the smallest closed cost, in
        /// BreachControllers order; with no closed breach the sequence is empty.
        /// </summary>
        private IEnumerable<BreachController> FindLowestFocusCostBreaches()
        {
            IEnumerable<BreachController> closedBreaches = MageController.BreachControllers.Where(bc => !bc.IsOpen);
            int? lowestCost = closedBreaches.OrderBy(bc => bc.FocusOrOpenCost).Select(bc => bc.FocusOrOpenCost).Distinct().FirstOrDefault();
            return closedBreaches.Where(bc => bc.FocusOrOpenCost == lowestCost);
        }

        public override void AddTriggers()
        {
            // Breach state is read when the damage happens, so only a mage with no closed breach
            // left gets the +1.
            AddDamageSourceTrigger(
                dd => dd.SourceSpellController == this     // This card is the source of this damage
                    && MageController.BreachControllers.All(bc => bc.IsOpen),
                IncreaseDamageResponse
                );
        }

        private IEnumerator IncreaseDamageResponse(DealDamageAction dd)
        {
            IEnumerator coroutine = this.GameController.DoAction(this.GameController.AdjustDamageAmount(this, dd, 1));
            GameController.ExhaustCoroutine(coroutine);
            yield return GameController.StartCoroutine(coroutine);
        }

        public override int? AskForDamageAdjustmentAmount(int? damageAmount = default, SpellPlayerCardController spellToCast = null, DamageTargetController target = null, CastSpellActivation activation = null, bool duringCast = false, bool assumeMaximumPossible = true)
        {
            if (spellToCast == this)
            {
                IEnumerable<BreachController> lowestCostBreaches = FindLowestFocusCostBreaches();
                if (!duringCast && lowestCostBreaches != null)
                {
                    // A preview is built only outside a cast and when a cheapest breach has
                    // Rotation 0; otherwise the all-open check below decides.
                    if (lowestCostBreaches.Any(b => b.Rotation == 0))
                    {
                        int? adjustment = 0;

                        IEnumerable<BreachController> closedBreaches = MageController.BreachControllers.Where(bc => !bc.IsOpen);
                        // A lone closed breach with Rotation 0 adds 1, the same amount the
                        // all-open trigger adds.
                        if (closedBreaches.Count() == 1 && closedBreaches.First().Rotation == 0)
                        {
                            adjustment++;
                        }

                        // If the first cheapest breach is the one holding this spell, its
                        // AdjustDamage is added too; a total of 0 is returned as null.
                        if (lowestCostBreaches.FirstOrDefault() == this.OwnerBreachController && OwnerBreachController.AdjustDamage != null)
                        {
                            adjustment += OwnerBreachController.AdjustDamage;
                        }

                        return adjustment == 0 ? default(int?) : adjustment;
                    }
                }

                // With every breach already open, the preview is the trigger's flat +1.
                if (MageController.BreachControllers.All(bc => bc.IsOpen))
                {
                    return 1;
                }            
            }
            return base.AskForDamageAdjustmentAmount(damageAmount, spellToCast, target, activation, duringCast, assumeMaximumPossible);
        }
    }
}
