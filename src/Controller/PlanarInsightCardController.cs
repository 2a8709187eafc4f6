using System.Collections;
using System.Collections.Generic;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    /// <summary>
    /// Damage from this spell grows with the caster's opened breaches, adding one point per opened
    /// breach.
    /// </summary>
    public class PlanarInsightCardController : SpellPlayerCardController
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PlanarInsightCardController"/> class.
        /// </summary>
        /// <param name="gameController">Game controller.</param>
        /// <param name="playerCard">Player card.</param>
        public PlanarInsightCardController(GameController gameController, PlayerCard playerCard)
            : base(gameController, playerCard)
        {
            // Registers for damage-adjustment queries so previews can ask how much this spell adds
            // before it is cast.
            AddToAskList(AskType.DamageAdjustmentAmount);
        }

        /// <summary>
        /// Adds triggers that depend on the card being in play.
        /// </summary>
        public override void AddTriggers()
        {
            // Only damage whose source spell is this controller is boosted; damage from other
            // spells passes through untouched.
            AddDamageSourceTrigger(dd => dd.SourceSpellController == this, this.IncreaseDamageResponse);
        }

        /// <summary>
        /// Responds by adding one damage per opened breach.
        /// </summary>
        /// <param name="dd">Dd.</param>
        /// <returns></returns>
        IEnumerator IncreaseDamageResponse(DealDamageAction dd)
        {
            // Read when the damage is dealt, so breaches opened earlier in the turn count. With 3
            // opened breaches, a 2-damage hit becomes 5.
            int openedBreaches = this.MageController.NumberOfOpenedBreaches;
            GameAction action = GameController.AdjustDamageAmount(this, dd, openedBreaches);
            IEnumerator coroutine = GameController.DoAction(action);
            // The adjustment runs to completion here before the outer coroutine yields, so later
            // steps see the adjusted amount.
            GameController.ExhaustCoroutine(coroutine);
            yield return GameController.StartCoroutine(coroutine);
        }

        /// <summary>
        /// Asks for the amount to adjust damage.
        /// </summary>
        /// <returns>The amount to adjust damage.</returns>
        /// <param name="damageAmount">Damage amount.</param>
        /// <param name="spellToCast">Spell to cast.</param>
        /// <param name="target">Target.</param>
        /// <param name="activation">Activation.</param>
        /// <param name="duringCast">If set to <c>true</c> during cast.</param>
        /// <param name="assumeMaximumPossible">If set to <c>true</c> assume maximum possible.</param>
        public override int? AskForDamageAdjustmentAmount(int? damageAmount = null, SpellPlayerCardController spellToCast = null, DamageTargetController target = null, CastSpellActivation activation = null, bool duringCast = false, bool assumeMaximumPossible = true)
        {
            // Preview answer for this spell, kept equal to what the trigger will add when the
            // damage is actually dealt.
            if(spellToCast == this) {
                return this.MageController.NumberOfOpenedBreaches;
            }
            // Queries about other spells are left to the base behaviour.
            return base.AskForDamageAdjustmentAmount(damageAmount, spellToCast, target, activation, duringCast, assumeMaximumPossible);
        }
    }
}
