/*
 * Plays a card that offers the prepped spells from all mages' breaches to be cast through the
 * owner mage. CastingSpellFlag marks the play as in progress. On a resume, if a spell controller
 * is supplied, that spell's own continuation runs and the flag is then cleared. Otherwise Play
 * starts again from the selection.
 */
using System.Collections;
using System.Linq;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class TemporalHelixCardController : PlayerCardController
    {
        private bool? CastingSpellFlag
        {
            get => GetPropertyBool("CastingSpellFlag");
            set => SetPropertyBool("CastingSpellFlag", value);
        }

        public TemporalHelixCardController(GameController gameController, PlayerCard playerCard) : base(gameController, playerCard)
        {
            AddToAskList(AskType.CanContinueMidCoroutine);
        }

        public override IEnumerator Play()
        {
            // Set first so that an interruption anywhere in the selection or casting is seen as
            // resumable.
            CastingSpellFlag = true;

            var castableSpells = from m in MageControllers
                                 from c in m.PreppedSpellPlayerCardControllers
                                 select c;
            // With no prepped spells anywhere, nothing is offered and the flag is cleared straight
            // away.
            if (castableSpells.Any())
            {
                var selectSpells = GameController.ActivateCastSpells(this, OwnerMageController, castableSpells, true, null, 1, true, 1, false);
                GameController.ExhaustCoroutine(selectSpells);
                yield return GameController.StartCoroutine(selectSpells);
            }

            ClearProperty("CastingSpellFlag");
        }

        public override bool? HasContinuableCoroutineFinished()
        {
            return CastingSpellFlag == null;
        }

        public override IEnumerator ContinueMidCoroutine(BaseController subControllerToContinue = null)
        {
            if(CastingSpellFlag != null)
            {
                // The sub-controller is the spell whose cast was interrupted. Its own continuation
                // is wrapped so that the flag gets cleared once the spell finishes.
                if(subControllerToContinue is SpellPlayerCardController)
                {
                    // whatever the select spell card controller was doing, finish doing it
                    return FinishSpell(subControllerToContinue.ContinueMidCoroutine());
                }
                else
                {
                    // we aren't waiting for a spell to finish its casting, so just restart the coroutine
                    return Play();
                }
            }

            return base.ContinueMidCoroutine(null);
        }

        /// <summary>
        /// Runs the resumed spell's coroutine, then clears the flag as Play does.
        /// </summary>
        private IEnumerator FinishSpell(IEnumerator coroutine)
        {
            GameController.ExhaustCoroutine(coroutine);
            yield return GameController.StartCoroutine(coroutine);
            ClearProperty("CastingSpellFlag");
        }
    }
}
