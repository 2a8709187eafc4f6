/*
 * This spell has a passive effect while prepped. While it sits in a breach and its MageController
 * is its owner's mage, it offers cast activations for prepped spells, and each one costs 2 aether
 * paid just before that spell is cast. ActivatePassiveWhilePrepped creates activations for every
 * mage's prepped spells, and a trigger adds one for each spell prepped later in the main state.
 * CleanUpActivations removes all activations sourced from this card once it is cast or moved.
 */
using Handelabra.AeonsEnd.Engine.Controller;
using Handelabra.AeonsEnd.Engine.Model;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.AeonsEnd.Engine.Controller
{
	public class WildfireWhipCardController : SpellPlayerCardController
	{
        public WildfireWhipCardController(GameController gameController, PlayerCard playerCard)
            : base(gameController, playerCard)
        {
        }

        #region Override Methods
        public override void AddTriggers()
        {
            base.AddTriggers();
            // This runs only for casts started from one of this card's activations. With delayed
            // targeting, the 2 aether is taken only once the spell is ready to target.
            AddTrigger<CastSpellAction>((CastSpellAction cs) =>
                cs.SourceController != null &&
                cs.SourceController is CastSpellActivation &&
                (cs.SourceController as CastSpellActivation).SourceController == this &&
                (!(cs.SourceController as CastSpellActivation).UsesDelayedTargeting || (cs.SourceController as CastSpellActivation).SpellReadyToTarget), (CastSpellAction cs) => WhilePreppedEffect(), TriggerTiming.Before, TriggerPriority.Standard);
            // A spell prepped after the passive was set up gets its own activation here. This card
            // itself is excluded.
            AddTrigger<PrepSpellAction>((PrepSpellAction ps) => OwnerLocationController.IsBreach && MageController == OwnerMageController && GameController.IsCurrentState(StateType.Main) && ps.SpellBeingPrepped != this, (PrepSpellAction ps) => ActivatePassiveWhilePreppedForNewSpell(ps), TriggerTiming.After, TriggerPriority.Standard);
            AddTrigger<CastSpellAction>((CastSpellAction cs) => cs.SpellBeingCast == this, (CastSpellAction cs) => CleanUpActivations(), TriggerTiming.After, TriggerPriority.Standard);
            // Moving this card for any reason except DiscardCastSpell also clears its activations.
            // Casting it is handled by the trigger above.
            AddTrigger<MoveCardAction>((MoveCardAction mc) => mc.CardBeingMoved == this && mc.MoveCardReason != MoveCardReason.DiscardCastSpell, (MoveCardAction mc) => CleanUpActivations(), TriggerTiming.After, TriggerPriority.Standard);
        }
        #endregion

        public IEnumerator CleanUpActivations()
        {
            IEnumerable<Activation> currentActivations = GameController.Activations.Where((Activation a) => a is CastSpellActivation && (a as CastSpellActivation).SourceCardController == this);
            GameController.Deactivate(this, currentActivations);
            yield return null;
        }

        #region Passive While Prepped Methods
        /// <summary>
        /// The passive applies only when this card's MageController is its owner's mage.
        /// </summary>
        public override bool HasPassiveWhilePreppedEffect => MageController == OwnerMageController;

        public override bool ShouldOwnedActivationsBeEnabled(Activation act)
        {
            bool shouldBeEnabled = base.ShouldOwnedActivationsBeEnabled(act);
            CastSpellActivation castAct = act as CastSpellActivation;
            // For example, with 2 unrestricted aether an activation is enabled. With 1, it is
            // enabled only if its spell uses delayed targeting and is ready to target. Every case
            // also needs the base check to pass and the card to be in a breach.
            return shouldBeEnabled & (OwnerLocationController != null && OwnerLocationController.IsBreach && MageController != null &&
                (MageController.AetherUnrestricted >= 2 || (castAct.UsesDelayedTargeting && castAct.SpellReadyToTarget)));
        }

        public override IEnumerator WhilePreppedEffect()
        {
            GameAction pay = GameController.SpendAether(this, MageController, 2, AetherType.CastSpell.ToEnumerable());
            IEnumerator sendCoroutine = GameController.DoAction(pay);
            GameController.ExhaustCoroutine(sendCoroutine);
            yield return GameController.StartCoroutine(sendCoroutine);
        }

        public override IEnumerator ActivatePassiveWhilePrepped()
        {
            // This collects prepped spells from every mage, not just the owner.
            IEnumerable<SpellPlayerCardController> poss = GameController.MageControllers.SelectMany((MageController mc) => mc.PreppedSpellPlayerCardControllers);
            IEnumerator castCoroutine = GameController.ActivateCastSpells(this, MageController, poss, false);
            GameController.ExhaustCoroutine(castCoroutine);
            yield return GameController.StartCoroutine(castCoroutine);
        }

        public IEnumerator ActivatePassiveWhilePreppedForNewSpell(PrepSpellAction action)
        {
            IEnumerator castCoroutine = GameController.ActivateCastSpell(this, MageController, action.SpellBeingPrepped, false);
            GameController.ExhaustCoroutine(castCoroutine);
            yield return GameController.StartCoroutine(castCoroutine);
        }
        #endregion
    }
}
