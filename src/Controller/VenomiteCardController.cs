/*
 * Adds a choice to the start of a nemesis card's persistent effect, and then runs the base
 * persistent effect. The first option deals 2 damage to a mage tied for the lowest current life.
 * The second option discards a prepped spell costing 3 or more from a breach, and it is offered
 * only while some mage has one. DamageResponse finds the lowest-life mages again when it runs, so
 * the option text lists the mages as they stood when it was built.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class VenomiteCardController : NemesisCardController
    {
        public VenomiteCardController(GameController gameController, NemesisCard nemesisCard)
            : base(gameController, nemesisCard)
        {
            
        }

        public override IEnumerator PersistentEffect()
        {
            // The titles of the lowest-life mages are joined into a comma list, used only as the
            // option's label.
            string targetList = GameController.GetMageWithMostOrLeast(TurnTakerWithMostReason.CurrentLife, false).Select(m => m.Title).ToCommaList();
            Effect damageMage = new Effect(GameController, targetList + " suffers 2 damage",
                            () => DamageResponse());
            Effect discardSpell = new Effect(GameController, "Discard a prepped spell that costs 3 {Aether} or more",
                            () => DiscardResponse(), () => MageControllers.Any(m => m.PreppedSpellPlayerCardControllers.Any(spc => spc.Cost >= 3)));
            IEnumerator coroutine = GameController.ActivateSelectEffect(this, new Effect[] { damageMage, discardSpell });
            GameController.ExhaustCoroutine(coroutine);
            yield return GameController.StartCoroutine(coroutine);
            // The base persistent effect runs after the chosen option has fully resolved.
            coroutine = base.PersistentEffect();
            GameController.ExhaustCoroutine(coroutine);
            yield return GameController.StartCoroutine(coroutine);
        }

        private IEnumerator DamageResponse()
        {
            var lowestMages = GameController.GetMageWithMostOrLeast(TurnTakerWithMostReason.CurrentLife, false);
            IEnumerator coroutine = GameController.SelectTargetAndDealDamage(this, this, 2, dt => lowestMages.Contains(dt), SelectTargetReason.PlayerToSufferDamage);
            GameController.ExhaustCoroutine(coroutine);
            yield return GameController.StartCoroutine(coroutine);
        }

        private IEnumerator DiscardResponse()
        {
            // A card qualifies only if it is a player spell costing 3 or more whose owning
            // location is a breach.
            IEnumerator coroutine = GameController.SelectAndDiscardCards(this, (c) => c.IsPlayerCard && c.ToPlayerCard().IsSpell && c.Cost >= 3 && c.OwnerLocationController.IsBreach);
            GameController.ExhaustCoroutine(coroutine);
            yield return GameController.StartCoroutine(coroutine);
        }
    }
}
