/*
 * Raises the damage of a Blaze cast by a count of matching spells, and reports that same count
 * when the engine asks for a damage adjustment so the figure shown before the cast matches the one
 * applied. The count is the other spells with this card's identifier in the casting mage's
 * breaches, plus this turn's journaled casts of that identifier by the same mage. When the count
 * comes from the damage trigger, one is taken off because the current cast is already journaled.
 * Gained copies may go to any mage's discard.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class BlazeCardController : SpellPlayerCardController
    {
        public BlazeCardController(GameController gameController, PlayerCard playerCard) : base(gameController, playerCard)
        {
            // Registering this ask type is what routes damage-preview queries to the
            // AskForDamageAdjustmentAmount override below.
            AddToAskList(AskType.DamageAdjustmentAmount);
        }

        public override void AddTriggers()
        {
            // The trigger only fires for damage whose source spell controller is this exact
            // instance, so other Blaze copies each boost only their own damage.
            AddDamageSourceTrigger(dd => dd.SourceSpellController == this, IncreaseDamageResponse);
        }

        public override IEnumerable<LocationController> GetGainCardDestinations(MageController mage)
        {
            // Yields every mage's discard, so a gained Blaze is not limited to the gaining mage's
            // own discard.
            return from m in GameController.MageControllers
                   select m.Discard;
        }

        /// <summary>
        /// Returns null when there is no casting mage, and callers then skip the adjustment.
        /// Example: one other Blaze in the mage's breach and two journaled Blaze casts this turn,
        /// one of them the current cast, gives 1 + 2 - 1 = 2.
        /// </summary>
        private int? GetOtherBlazeCount(MageController castingMage, bool isRealCast)
        {
            if(castingMage != null)
            {
                // add up the other copies on the castingMage's breach...
                var blazeCopiesAlreadyInBreach = FindCardControllers(cc =>
                    cc != this
                    && cc.IsPlayerCard
                    && cc.ToPlayerCard().IsSpell
                    && cc.OwnerLocationController.IsBreach
                    && cc.OwnerLocationController.OwnerMageController == castingMage
                    && cc.Identifier == this.Identifier);

                // ...and those in the journal for this turn...
                var blazeCastsThisTurn = Journal.FindCastSpellJournalEntries(csje => csje.SpellCast.Identifier == this.Identifier
                    && csje.TurnIndex == this.GameController.TurnIndex
                    && csje.MageThatCastSpell == castingMage.Mage);

                // ...but don't count the real Blaze in your breach ; )
                int isRealCastAdjustment = 0;
                if(isRealCast)
                {
                    isRealCastAdjustment--;
                }

                return blazeCopiesAlreadyInBreach.Count() + blazeCastsThisTurn.Count() + isRealCastAdjustment;
            }
            return null;
        }

        private IEnumerator IncreaseDamageResponse(DealDamageAction dd)
        {
            // If the damage has no source cast action, the mage is null, the count is null and the
            // damage is left unchanged.
            int? blazeCount = GetOtherBlazeCount(dd.SourceCastSpellAction?.MageCastingSpell, true);
            if(blazeCount != null)
            {
                // A count of zero still goes through as an adjustment of 0.
                GameAction adjust = GameController.AdjustDamageAmount(this, dd, blazeCount.Value);
                var coroutine = GameController.DoAction(adjust);
                GameController.ExhaustCoroutine(coroutine);
                yield return GameController.StartCoroutine(coroutine);
            }
        }

        public override int? AskForDamageAdjustmentAmount(int? damageAmount = null, SpellPlayerCardController spellToCast = null, DamageTargetController target = null,
            CastSpellActivation activation = null, bool duringCast = false, bool assumeMaximumPossible = true)
        {
            if(spellToCast == this)
            {
                // During the cast this cast is already journaled, so it is taken off once.
                return GetOtherBlazeCount(activation?.MageToCastSpell, duringCast);
            }
            return base.AskForDamageAdjustmentAmount(damageAmount, spellToCast, target, activation, duringCast, assumeMaximumPossible);
        }
    }
}
