/*
 * Implements a Wayward One card that, when played, offers two effects. One is 5 damage to a chosen
 * mage. The other destroys every prepped spell of the mage holding the most prepped spells. The
 * destroy option is offered only while some mage has a spell prepped. DestroyPreppedResponse
 * settles ties through a selection and then destroys the spells one at a time.
 */
using System;
using System.Collections.Generic;
using Handelabra.AeonsEnd.Engine.Model;
using System.Collections;
using System.Linq;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class ShuntCardController : WaywardOneNemesisCardController
    {

        public ShuntCardController(GameController gameController, NemesisCard nemesisCard) 
            : base(gameController, nemesisCard)
        {
        }

        public override IEnumerator Play()
        {
            Effect damageEffect, destroyEffect;

            damageEffect = new Effect(GameController, "Suffer 5 damage", () =>
            {
                return GameController.SelectTargetAndDealDamage(
                    this,
                    this,
                    5,
                    dt => dt.IsMage
                );
            }, null);

            // The availability lambda hides this option when no mage has anything prepped, which
            // leaves only the damage effect to choose.
            destroyEffect = new Effect(GameController, "Destroy prepped spells", DestroyPreppedResponse, () =>
            {
                return MageControllers.Any(m => m.NumberOfPreppedSpells > 0);
            });

            var coroutine = GameController.ActivateSelectEffect(this, new Effect[] { damageEffect, destroyEffect });
            GameController.ExhaustCoroutine(coroutine);
            yield return GameController.StartCoroutine(coroutine);
        }

        private IEnumerator DestroyPreppedResponse()
        {
            // Unlike the other cards, this count includes every prepped spell, aligned or not.
            IEnumerable<MageController> mages = GameController.GetMageWithMostOrLeast(TurnTakerWithMostReason.PreppedSpells, true);
            MageController mageWithMost;

            // Tied mages need a selection. A single leader is taken directly, and an empty result
            // gives null, which skips the destruction.
            if (mages.Count() > 1)
            {
                List<SelectTurnTakerActivation> storedResults = new List<SelectTurnTakerActivation>();
                IEnumerator coroutine = GameController.ActivateSelectTurnTaker(this,
                    storedResults,
                    mages,
                    SelectTurnTakerReason.DestroyCards);
                GameController.ExhaustCoroutine(coroutine);
                yield return GameController.StartCoroutine(coroutine);
                mageWithMost = GetSelectedMage(storedResults);
            }
            else
            {
                mageWithMost = mages.FirstOrDefault();
            }

            if (mageWithMost != null)
            {
                // Each destroy action finishes before the next spell is processed.
                foreach (var spell in mageWithMost.PreppedSpellPlayerCardControllers)
                {
                    var gameAction = GameController.DestroyCard(this, spell, mageWithMost);
                    IEnumerator coroutine = GameController.DoAction(gameAction, true, true);
                    GameController.ExhaustCoroutine(coroutine);
                    yield return GameController.StartCoroutine(coroutine);
                }
            }
        }
    }
}
