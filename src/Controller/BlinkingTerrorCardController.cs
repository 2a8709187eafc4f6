/*
 * Implements a Wayward One card with alignment 3. Its persistent effect lets the players choose
 * between one mage losing a charge and one mage suffering 2 damage, and then runs the base
 * persistent behaviour.
 */
using System.Collections.Generic;
using Handelabra.AeonsEnd.Engine.Model;
using System.Collections;
using System.Linq;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class BlinkingTerrorCardController : WaywardOneNemesisCardController
    {

        /// <summary>
        /// This overrides the base default of null, so the card reports an alignment of 3.
        /// </summary>
        public override int? Alignment
        {
            get
            {
                return 3;
            }
        }

        public BlinkingTerrorCardController(GameController gameController, NemesisCard nemesisCard) 
            : base(gameController, nemesisCard)
        {
        }

        public override IEnumerator PersistentEffect()
        {
            Effect loseCharge, dealDamage;

            // The second lambda limits this choice to games in which some mage holds at least one
            // charge, so the option cannot drain a mage already at zero.
            loseCharge = new Effect(GameController, "Lose 1 charge", () =>
            {
                return GameController.SelectMageToAdjustCharges(
                    this,
                    MageControllers,
                    -1);
            }, () =>
            {
                return MageControllers.Any(m => m.Charges > 0);
            });

            // This option passes no availability condition, unlike the charge option.
            dealDamage = new Effect(GameController, "Suffer 2 damage", () =>
            {
                return GameController.SelectTargetAndDealDamage(
                    this,
                    this, 
                    2, 
                    dt => dt.IsMage
                );
            }, null);

            var coroutine = GameController.ActivateSelectEffect(this, new Effect[] { loseCharge, dealDamage });
            GameController.ExhaustCoroutine(coroutine);
            yield return GameController.StartCoroutine(coroutine);
            // The base persistent step runs only after the chosen effect has resolved.
            coroutine = base.PersistentEffect();
            GameController.ExhaustCoroutine(coroutine);
            yield return GameController.StartCoroutine(coroutine);
        }
    }
}
