/*
 * When played, discards up to two prepped spells across all mages, each taken from the
 * highest-cost tier still prepped. Costs are recomputed on each pass, so once the first discard
 * empties the top tier, the second may come from a lower one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Handelabra.AeonsEnd.Engine;
using Handelabra.AeonsEnd.Engine.Controller;
using Handelabra.AeonsEnd.Engine.Model;


namespace Handelabra.AeonsEnd.Engine.Controller
{
	public class SeizeCardController : NemesisCardController
	{
		public SeizeCardController(GameController gameController, NemesisCard nemesisCard) : base(gameController, nemesisCard)
		{

		}

        public override IEnumerator Play()
        {
            int maxNumDiscards = 2;

            for(int i = maxNumDiscards; i > 0; i--)
            {
                SpellPlayerCardController toDiscard = null;
                var preppedSpells = MageControllers.SelectMany((MageController m) => m.PreppedSpellPlayerCardControllers);
                var distinctCosts = preppedSpells.Select((SpellPlayerCardController s) => s.Cost).Distinct();
                // When nothing is prepped, viableCards is empty whatever maxCost is. The -1 only
                // keeps maxCost assigned so the loop can reach the break below.
                int maxCost;
                if (distinctCosts.Any())
                    maxCost = distinctCosts.Max();
                else
                    maxCost = -1;
                var viableCards = preppedSpells.Where((SpellPlayerCardController pc) => pc.Cost == maxCost);
                // i is the number of discards still owed, and players pick only when more top-cost
                // spells are tied than that. With 2 owed and 2 tied, both are discarded over two
                // passes without a choice; with 3 tied, players are prompted to pick.
                if (viableCards.Count() > i)
                {
                    var storedResults = new List<SelectCardActivation>();
                    var decisionRoutine = this.GameController.ActivateSelectCard(this, storedResults, viableCards, SelectCardReason.DiscardCard);
                    this.GameController.ExhaustCoroutine(decisionRoutine);
                    yield return this.GameController.StartCoroutine(decisionRoutine);

                    toDiscard = GetSelectedCard(storedResults) as SpellPlayerCardController;
                }
                else if (viableCards.Any())
                {
                    toDiscard = viableCards.FirstOrDefault();
                }
                else
                {
                    break;
                }

                var routine = this.GameController.DiscardCard(this,toDiscard);
                this.GameController.ExhaustCoroutine(routine);
                yield return this.GameController.StartCoroutine(routine);

            }
            yield break;
        }
    }
}
