/*
 * Nemesis card whose discard cost destroys two of the resolving mage's prepped spells costing 3 or
 * more, and whose power effect unleashes three times. The eligibility check and the discard step
 * build the same query over prepped spells, so the cost can be met in full whenever the check
 * passes.
 */
using System;
using System.Collections;
using Handelabra.AeonsEnd.Engine.Model;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class RealityRuptureCardController : NemesisCardController
    {
        public RealityRuptureCardController(GameController gameController, NemesisCard nemesisCard)
            : base(gameController, nemesisCard)
        {
        }

        public override bool CanResolveToDiscardEffect(MageController mageResolvingEffect)
        {
            IEnumerable<SpellPlayerCardController> prepedExpensiveSpells = from spell in mageResolvingEffect.PreppedSpellPlayerCardControllers
                                                                           where spell.Cost >= 3
                                                                           select spell;

            // Prepped spells costing 2, 3 and 5 give two matches and pass; costs 2 and 3 give one
            // match and fail.
            return prepedExpensiveSpells.Count() >= 2;
        }

        public override IEnumerator ToDiscardEffect(MageController mageResolvingEffect)
        {
            // destroy two prepped spells 3+
            IEnumerable<SpellPlayerCardController> prepedExpensiveSpells = from spell in mageResolvingEffect.PreppedSpellPlayerCardControllers
                                                                           where spell.Cost >= 3
                                                                           select spell;
            
            // Selects exactly 2 spells from the filtered set, with DecisionMakers making the
            // choice. The query is deferred LINQ, so it is evaluated when enumerated and reflects
            // the spells prepped at that time.
            var coroutine  = this.GameController.SelectAndDestroyCards(this,
                                                                       this.DecisionMakers,
                                                                       prepedExpensiveSpells,
                                                                       null,
                                                                       2,
                                                                       false);
            this.GameController.ExhaustCoroutine(coroutine);
            yield return this.GameController.StartCoroutine(coroutine);
        }

        public override IEnumerator PowerEffect()
        {
            // Unleash thrice.
            for (int i = 0; i < 3; i++)
            {
                // Each unleash is a separate action, yielded before the next is created.
                var unleashAction = this.GameController.Unleash(this);

                var coroutine = this.GameController.DoAction(unleashAction);
                this.GameController.ExhaustCoroutine(coroutine);
                yield return this.GameController.StartCoroutine(coroutine);
            }
        }
    }
}
