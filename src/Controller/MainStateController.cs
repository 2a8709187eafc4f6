/*
 * Runs the main phase of a turn. On a mage's turn it collects every option into one list and
 * offers the list at once: playing gems and relics, prepping spells, focusing or opening closed
 * breaches, gaining charges, mage abilities, gaining from non-empty supply piles, discarding
 * nemesis power cards, while-prepped spell effects, and continuing. On the nemesis turn it walks
 * the nemesis play area instead, ticking power cards and running persistent effects. Passive
 * while-prepped effects run last on a mage's turn. The next state is start of draw after a mage
 * and draw after the nemesis.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Handelabra.AeonsEnd.Engine.Model;
using Handelabra;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class MainStateController : StateController
    {
        public MainStateController(GameController gameController, State state) : base(gameController, state)
        {
        }

        public override bool UsesRunState
        {
            get { return true; }
        }

        public override IEnumerator RunState(bool fromSavedGame)
        {
            var activations = new List<Activation>();
            IEnumerator c = null;

            // Nothing resolves inside this branch; it only fills the activation list. On the
            // nemesis turn the list stays empty, so Activate is later called with no choices.
            if (OwnerTurnTakerController.IsMage)
            {
                var mageTakerController = OwnerTurnTakerController.ToMage();

                // Both players can play cards
                var gemsAndRelics = mageTakerController.Hand.PlayerCardControllers.Where(p => p.IsGem || p.IsRelic);
                activations.AddRange(CreatePlayCardActivations(gemsAndRelics));

                // Both can prep a spell
                var preppableSpells = mageTakerController.Hand.PlayerCardControllers.Where(p => p.IsSpell).Cast<SpellPlayerCardController>();
                activations.AddRange(CreatePrepSpellActivations(preppableSpells));

                // Both players can focus or open their closed breaches
                var closedBreaches = mageTakerController.BreachControllers.Where(b => !b.IsOpen);
                activations.AddRange(CreateBreachActivations(closedBreaches));

                // Both players can gain charges
                activations.Add(CreateGainChargeActivation(mageTakerController, true));

                // Both players can use their abilities
                foreach (MageController mageController in MageControllers)
                {
                    // Every mage is checked, not only the turn owner, and each one gets an ability
                    // activation only if its controller allows it in this state.
                    if (mageController.ShouldActivateAbilityDuringState(this))
                    {
                        activations.Add(CreateAbilityActivation(mageController));
                    }
                }
                

                // Both players can gain cards
                var supplyPiles = GameController.GetSupplyPiles(l => l.NumberOfCards > 0);
                // Piles are filtered to NumberOfCards > 0, so a pile with 0 cards offers no gain
                // activation.
                activations.AddRange(CreateSupplyPileActivations(mageTakerController, supplyPiles));

                // Both players can discard a Power card
                var powerCards = NemesisController.PlayArea.CardControllers.Cast<NemesisCardController>().Where(cc => cc.IsPower);
                activations.AddRange(CreateDiscardPowerCardActivations(mageTakerController, powerCards));

                // Both players can use spells during their while prepped effects
                var activeEffects = MageController.PreppedSpellPlayerCardControllers.Where(s => s.HasActiveWhilePreppedEffect);
                activations.AddRange(CreateWhilePreppedActivations(activeEffects));

                // Offer to move on
                activations.Add(CreateContinueActivation(mageTakerController, ContinueReason.FinishedMainPhase));
            }
            else
            {
                // The play area is copied with ToList before any effect runs, so the loop works on
                // the cards present at that moment. Cards that have already activated this turn
                // are skipped.
                foreach (NemesisCardController nemesisCard in NemesisController.PlayArea.CardControllers.Cast<NemesisCardController>().ToList().Where(ncc => !ncc.HasActivatedThisTurn))
                {
                    // Before each card resolves, a save is suggested if the undo check asks for
                    // one.
                    if (GameController.CheckShouldSaveUndoFile())
                    {
                        GameController.SuggestSaveNow();
                    }

                    // A power card that also has a persistent effect does both, and its count
                    // ticks before the persistent effect resolves.
                    if (nemesisCard.IsPower)
                    {
                        // Power cards can tick down
                        c = nemesisCard.TickPowerCount();
                        GameController.ExhaustCoroutine(c);
                        yield return GameController.StartCoroutine(c);
                    }

                    if (nemesisCard.HasPersistentEffect)
                    {
                        // Run persistent effects
                        var persistentEffect = GameController.ResolveEffect(nemesisCard, nemesisCard, EffectType.Persistent);
                        c = GameController.DoAction(persistentEffect);
                        GameController.ExhaustCoroutine(c);
                        yield return GameController.StartCoroutine(c);
                    }
                }
            }

            // The options are offered only after the nemesis loop has finished, or after the full
            // mage list has been built.
            GameController.Activate(this, activations);

            if (OwnerTurnTakerController.IsMage)
            {
                // Look up all the while prepped special effects
                var activePassiveEffects = MageController.PreppedSpellPlayerCardControllers.Where(s => s.HasPassiveWhilePreppedEffect);

                // If any of them are active, run me instead
                if (activePassiveEffects.Any())
                {
                    // This runs only on a mage's turn, and only when at least one prepped spell
                    // has a passive while-prepped effect.
                    c = CreatePassiveWhilePreppedActivations(activePassiveEffects);
                    GameController.ExhaustCoroutine(c);
                    yield return GameController.StartCoroutine(c);
                }
            }
        }

        public override StateController GetNextStateController()
        {
            if (OwnerTurnTakerController.IsMage)
            {
                return OwnerTurnTakerController.FindStateControllerForTurnTaker(StateType.StartOfDraw);
            }
            
            return OwnerTurnTakerController.FindStateControllerForTurnTaker(StateType.Draw);
        }

        public override string ToFriendlyString()
        {
            if (OwnerTurnTakerController.IsMage)
            {
                return string.Format("{0} can play cards, gain cards, gain charges, focus/open breaches, prep spells and resolve special effects...", 
                    OwnerTurnTakerController.Title);
            }
            else if (OwnerTurnTakerController.IsNemesis)
            {
                return string.Format("{0} resolves the effect of each minion and power card...",
                    OwnerTurnTakerController.Title);
            }
            // Fallback text for an owner that is neither a mage nor the nemesis.
            return "Unknown";
        }
    }
}
