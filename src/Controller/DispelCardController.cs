/*
 * Nemesis card that unleashes twice and then removes the highest cost prepped spell of the mage
 * with the most prepped spells. Ties are settled by player choice twice: first among mages tied
 * for most spells, then among spells tied for the top cost. Selections come back through stored
 * result lists that are read after each select coroutine has been yielded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class DispelCardController : NemesisCardController
    {
        public DispelCardController(GameController gameController, NemesisCard nemesisCard)
            : base(gameController, nemesisCard)
        {
        }

        public override IEnumerator Play()
        {
            // Unleash twice. Destroy the highest cost spell controlled by the player with the most spells prepped.
            var unleashAction = this.GameController.Unleash(this);

            var coroutine = this.GameController.DoAction(unleashAction);
            this.GameController.ExhaustCoroutine(coroutine);
            yield return this.GameController.StartCoroutine(coroutine);
            
            unleashAction = this.GameController.Unleash(this);

            coroutine = this.GameController.DoAction(unleashAction);
            this.GameController.ExhaustCoroutine(coroutine);
            yield return this.GameController.StartCoroutine(coroutine);

            // Skips the spell step when no mage has a prepped spell, which also keeps Max from
            // running on an empty sequence.
            if (this.MageControllers.Any(mc => mc.NumberOfPreppedSpells > 0))
            {
                IEnumerable<MageController> mages = this.GameController.GetMageWithMostOrLeast(TurnTakerWithMostReason.PreppedSpells);

                var storedResults = new List<SelectTurnTakerActivation>();

                // storedResults is filled by the selection; GetSelectedTurnTaker then reads the
                // choice, and may return null.
                coroutine = this.GameController.ActivateSelectTurnTaker(this, storedResults, mages, SelectTurnTakerReason.DiscardCards);
                this.GameController.ExhaustCoroutine(coroutine);
                yield return this.GameController.StartCoroutine(coroutine);

                var selectedMage = this.GetSelectedTurnTaker(storedResults);

                if (selectedMage != null)
                {
                    var mageController = selectedMage as MageController;
                    PlayerCardController cardController = null;

                    var costs = from spell in mageController.PreppedSpellPlayerCardControllers
                                select spell.Cost;

                    // For prepped costs 4, 4 and 2, maxCost is 4 and both 4-cost spells match
                    // below.
                    int maxCost = costs.Distinct().Max();

                    var maxCostSpells = from spell in mageController.PreppedSpellPlayerCardControllers
                                        where spell.Cost == maxCost
                                        select spell;

                    // A choice is asked for only when two or more spells share the top cost; with
                    // costs 5 and 3, the 5-cost spell is taken directly.
                    if (maxCostSpells.Count() > 1)
                    {
                        var storedSpells = new List<SelectCardActivation>();

                        coroutine = this.GameController.ActivateSelectCard(this, storedSpells, maxCostSpells, SelectCardReason.DiscardCard);
                        this.GameController.ExhaustCoroutine(coroutine);
                        yield return this.GameController.StartCoroutine(coroutine);

                        cardController = this.GetSelectedCard(storedSpells) as PlayerCardController;
                    }
                    else
                    {
                        cardController = maxCostSpells.FirstOrDefault();
                    }
                    
                    // A null from the selection skips the removal; otherwise the chosen spell goes
                    // through DiscardCard.
                    if (cardController != null)
                    {
                        coroutine = this.GameController.DiscardCard(this, cardController);
                        this.GameController.ExhaustCoroutine(coroutine);
                        yield return this.GameController.StartCoroutine(coroutine);
                    }
                }
            }
        }
    }
}
