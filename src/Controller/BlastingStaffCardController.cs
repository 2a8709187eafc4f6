/*
 * Defines a card whose Play casts the spells its owner mage prepped this turn and adds 2 to each
 * one's damage. The CastingSpellFlag card property is the shared state: it is non-null while the
 * casting sequence is under way, holds a resumed spell's identifier while that spell finishes, and
 * is cleared when casting ends. The damage trigger and the damage-adjustment ask both match either
 * that identifier or a cast activation whose source is this card. HasContinuableCoroutineFinished
 * and ContinueMidCoroutine read the same flag to resume an interrupted sequence.
 */
using Handelabra.AeonsEnd.Engine.Model;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.AeonsEnd.Engine.Controller
{
	public class BlastingStaffCardController : PlayerCardController
	{
        /// <summary>
        /// Null means no casting sequence is pending.
        /// </summary>
        private string CastingSpellFlag
        {
            get
            {
                return GetPropertyString("CastingSpellFlag");
            }
            set
            {
                SetPropertyString("CastingSpellFlag", value);
            }
        }

		public BlastingStaffCardController(GameController gameController, PlayerCard playerCard)
			: base(gameController, playerCard)
		{
            AddToAskList(AskType.DamageAdjustmentAmount);
            AddToAskList(AskType.CanContinueMidCoroutine);
		}

        public override void AddTriggers()
        {
            // Damage qualifies when its cast action is for the spell named by the flag, which
            // covers a resumed spell, or came from an activation started by this card.
            AddDamageSourceTrigger(
                dd => dd.SourceCastSpellAction != null
                    && (CastingSpellFlag != null && dd.SourceCastSpellAction.SpellBeingCast.Identifier == CastingSpellFlag
                        || ((dd.SourceCastSpellAction.SourceCastSpellActivation != null)
                            && dd.SourceCastSpellAction.SourceCastSpellActivation.SourceCardController == this)
                        ),
                IncreaseDamageResponse
                );

        }

        private IEnumerator IncreaseDamageResponse(DealDamageAction dd)
        {
            IEnumerator coroutine = this.GameController.DoAction(this.GameController.AdjustDamageAmount(this, dd, 2));
            GameController.ExhaustCoroutine(coroutine);
            yield return GameController.StartCoroutine(coroutine);
        }
        public override int? AskForDamageAdjustmentAmount(int? damageAmount = default, SpellPlayerCardController spellToCast = null, DamageTargetController target = null, CastSpellActivation activation = null, bool duringCast = false, bool assumeMaximumPossible = true)
        {
            // An ask without a spell never matches the flag.
            if ((CastingSpellFlag != null && CastingSpellFlag == spellToCast?.Identifier)
                || (activation != null && activation.SourceCardController == this))
            {
                // Same +2 the trigger applies, so the preview and the dealt damage agree.
                return 2;
            }
            return base.AskForDamageAdjustmentAmount(damageAmount, spellToCast, target, activation, duringCast, assumeMaximumPossible);
        }

        public override IEnumerator Play()
        {
            // "NoSpell" is a non-null marker that makes HasContinuableCoroutineFinished report
            // false until Play reaches its end.
            CastingSpellFlag = "NoSpell";

            IEnumerable<SpellPlayerCardController> spells = GetSpellsPreppedThisTurn(s => s.OwnerMageController == this.OwnerMageController);
            // With no spell prepped this turn nothing is cast, but the flag is still cleared
            // below.
            if (spells.Any())
            {
                IEnumerator coroutine = this.GameController.ActivateCastSpells(this, OwnerMageController, spells, true);
                GameController.ExhaustCoroutine(coroutine);
                yield return GameController.StartCoroutine(coroutine);
            }

            // A sequence stopped before this line leaves the flag set, which is what
            // ContinueMidCoroutine checks.
            ClearProperty("CastingSpellFlag");
        }

        public override bool? HasContinuableCoroutineFinished()
        {
            return (CastingSpellFlag == null);
        }

        public override IEnumerator ContinueMidCoroutine(BaseController subControllerToContinue = null)
        {
            if (CastingSpellFlag != null)
            {
                // spell did not finish (defined by was interrupted by a follow up effect)
                if (subControllerToContinue != null && subControllerToContinue is SpellPlayerCardController)
                {
                    // Remember which spell is resuming so its damage still matches the trigger and
                    // the ask, until it has finished.
                    CastingSpellFlag = subControllerToContinue.Identifier;
                    return FinishSpell(subControllerToContinue.ContinueMidCoroutine());
                }
                else
                {
                    // With no spell to resume, Play starts over: it re-marks the flag and collects
                    // this turn's prepped spells again.
                    return Play();
                }



            }
            else // spell finished
            {
                // With the flag cleared, resuming is left to the base class.
                return base.ContinueMidCoroutine(null);
            }


        }

        /// <summary>
        /// Runs the resumed spell's coroutine, then marks the sequence finished as Play does.
        /// </summary>
        private IEnumerator FinishSpell(IEnumerator coroutine)
        {
            GameController.ExhaustCoroutine(coroutine);
            yield return GameController.StartCoroutine(coroutine);
            ClearProperty("CastingSpellFlag");
        }

    }
}
