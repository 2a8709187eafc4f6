/*
 * Implements a Wayward One card that, when played, deals 2 damage to a chosen mage. It then
 * discards one prepped spell, taken from any mage, that is not aligned with the nemesis.
 */
using System;
using System.Collections.Generic;
using Handelabra.AeonsEnd.Engine.Model;
using System.Collections;
using System.Linq;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class IrradiateCardController : WaywardOneNemesisCardController
    {
        public IrradiateCardController(GameController gameController, NemesisCard nemesisCard) 
            : base(gameController, nemesisCard)
        {
        }

        public override IEnumerator Play()
        {
            IEnumerator coroutine;

            coroutine = GameController.SelectTargetAndDealDamage(
                this,
                this, 
                2, 
                dt => dt.IsMage
            );
            GameController.ExhaustCoroutine(coroutine);
            yield return GameController.StartCoroutine(coroutine);

            // This collects candidates from every mage together, so the discarded spell need not
            // belong to the mage that took damage.
            IEnumerable<SpellPlayerCardController> preppedSpells = MageControllers
                .SelectMany(m => m.PreppedSpellPlayerCardControllers)
                .Where(s => !IsSpellAligned(s, WaywardOne));
            PlayerCardController spellToDiscard;

            // A selection is offered only when there is more than one candidate. A single
            // unaligned spell is taken without a prompt.
            if (preppedSpells.Count() > 1)
            {
                List<SelectCardActivation> storedResults = new List<SelectCardActivation>();
                coroutine = GameController.ActivateSelectCard(
                    this,
                    storedResults,
                    preppedSpells,
                    SelectCardReason.DiscardCard
                );
                GameController.ExhaustCoroutine(coroutine);
                yield return GameController.StartCoroutine(coroutine);

                spellToDiscard = GetSelectedCard(storedResults, 0) as PlayerCardController;
            } 
            else
            {
                spellToDiscard = preppedSpells.FirstOrDefault();
            }

            coroutine = GameController.DiscardCard(this, spellToDiscard);
            GameController.ExhaustCoroutine(coroutine);
            yield return GameController.StartCoroutine(coroutine);
        }
    }
}
