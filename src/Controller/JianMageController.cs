/*
 * Gives a mage an ability that casts one prepped spell, drawn from the prepped spells of every
 * mage controller, up to two times, and lets that cast resume if it is interrupted. UseAbility
 * starts the cast, and CastSpellResponse records the spell and the cast count in named properties.
 * When an interrupted coroutine is resumed, ContinueMidCoroutine reads those properties and hands
 * off to FinishCasting to complete the remaining casts. Both paths clear the properties at the
 * end, and HasContinuableCoroutineFinished checks for that.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.AeonsEnd.Engine.Controller;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class JianMageController : MageController
    {
        /// <summary>
        /// Identifier and instance of the spell being cast, stored as a string so FinishCasting can
        /// look the card up again after an interruption.
        /// </summary>
        private string SpellCast
        {
            get
            {
                return GetPropertyString("SpellCast");
            }
            set
            {
                SetPropertyString("SpellCast", value);
            }
        }

        /// <summary>
        /// Casts done so far. It is null when no ability is running, because the getter defaults to
        /// null and both casting paths clear it.
        /// </summary>
        private int? NumberOfCasts
        {
            get
            {
                return GetPropertyInt("NumberOfCasts", null);
            }
            set
            {
                SetPropertyInt("NumberOfCasts", value);
            }
        }

        public JianMageController(GameController gameController, Mage mage) : base(gameController, mage)
        {
            AddToAskList(AskType.CanContinueMidCoroutine);
        }

        public override IEnumerator UseAbility()
        {
            // Zero rather than null marks an ability in progress, so
            // HasContinuableCoroutineFinished reports false until the clears below run.
            SpellCast = null;
            NumberOfCasts = 0;
            IEnumerable<SpellPlayerCardController> preppedSpellPlayerCardControllers = MageControllers.SelectMany(m => m.PreppedSpellPlayerCardControllers);
            if (preppedSpellPlayerCardControllers.Any())
            {
                IEnumerator activateCastSpellsEnumerator = GameController.ActivateCastSpells(this, this, preppedSpellPlayerCardControllers, true, null, 2, false, null, true, CastSpellResponse);
                GameController.ExhaustCoroutine(activateCastSpellsEnumerator);
                yield return GameController.StartCoroutine(activateCastSpellsEnumerator);
                
            }
            ClearProperty("SpellCast");
            ClearProperty("NumberOfCasts");
            yield break;
        }
        private IEnumerator CastSpellResponse(SpellPlayerCardController spell)
        {
            SpellCast = spell.IdentifierAndInstance;
            NumberOfCasts = NumberOfCasts + 1;
            yield return null;
            yield break;
        }

        public override bool? HasContinuableCoroutineFinished()
        {
            return NumberOfCasts == null;
        }

        public override IEnumerator ContinueMidCoroutine(BaseController subControllerToContinue = null)
        {
            // With a null count the lifted comparison is false, so a card is recorded only while
            // an ability is running with fewer than two casts done.
            if (NumberOfCasts < 2 && subControllerToContinue is CardController)
            {
                SpellCast = (subControllerToContinue as CardController).IdentifierAndInstance;
            }
            if (SpellCast != null)
            {
                // The sub-controller's own continuation is passed in, so the interrupted cast
                // finishes first and counts as one cast.
                return FinishCasting(subControllerToContinue != null ? subControllerToContinue.ContinueMidCoroutine() : null);
            }
            return base.ContinueMidCoroutine();
        }

        private IEnumerator FinishCasting(IEnumerator subCoroutine = null)
        {
            SpellPlayerCardController spell = FindCardController(cc => cc.IdentifierAndInstance == SpellCast) as SpellPlayerCardController;
            if (spell != null)
            {
                // Example: resumed at 0, the interrupted cast raises the count to 1, one cast is
                // left so the final flip is enabled, and CastSpellResponse raises it to 2, ending
                // the loop.
                while (NumberOfCasts < 2)
                {
                    if (subCoroutine != null)
                    {
                        GameController.ExhaustCoroutine(subCoroutine);
                        yield return GameController.StartCoroutine(subCoroutine);
                        subCoroutine = null;
                        NumberOfCasts = NumberOfCasts + 1;
                    }
                    else
                    {
                        int numberOfCastsLeft = 2 - NumberOfCasts.Value;
                        bool shouldPlayFinalFlipSpell = numberOfCastsLeft == 1;
                        IEnumerator activateCastSpellEnumerator = GameController.ActivateCastSpell(this, this, spell, true, null, numberOfCastsLeft, false, null, shouldPlayFinalFlipSpell, CastSpellResponse);
                        GameController.ExhaustCoroutine(activateCastSpellEnumerator);
                        yield return GameController.StartCoroutine(activateCastSpellEnumerator);
                    }
                }
            }
            else
            {
                Log.Warning("Jian tried to cast a spell, but couldn't find it: " + SpellCast);
            }
            ClearProperty("SpellCast");
            ClearProperty("NumberOfCasts");
            yield break;
        }
    }
}
