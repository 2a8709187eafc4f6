/*
 * Casts a spell as a coroutine. It first hands the spell the breaches it occupies, then, when the
 * spell is to be discarded and is not delayed-targeting, ends the spell's while-prepped effect and
 * moves it to its owner's discard. It then journals the cast and runs either the delayed-targeting
 * cast or the normal cast effect and base damage. Finally it clears the casting breaches on the
 * spell. Each step runs to completion before the next starts.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
	public class CastSpellAction : GameAction
	{
		public MageController MageCastingSpell { get; private set; }
		public SpellPlayerCardController SpellBeingCast { get; protected set; }
		public bool DiscardSpell { get; protected set; }
		public DamageTargetController DamageTarget { get; protected set; }
		/// <summary>
		/// Set only when the spell is in a breach at construction. Otherwise it stays null, and
		/// null is what the cast and damage calls then receive.
		/// </summary>
		public List<BreachController> CastingBreaches { get; protected set; }
        /// <summary>
        /// Null when this action was not started by a CastSpellActivation.
        /// </summary>
        public CastSpellActivation SourceCastSpellActivation
        {
            get
            {
                return SourceController as CastSpellActivation;
            }
        }
		public override bool ShouldUseCoroutines { get { return true; } }

		public CastSpellAction( GameController gameController, BaseController source, MageController mageCastingSpell, SpellPlayerCardController spellBeingCast, DamageTargetController damageTarget, bool discardSpell = true ) : base( gameController, source )
		{
			this.MageCastingSpell = mageCastingSpell;
			this.SpellBeingCast = spellBeingCast;
			this.DiscardSpell = discardSpell;
			this.DamageTarget = damageTarget;

            // Breaches are captured here, before DoActionUsingCoroutines may move the spell to the
            // discard.
            if(this.SpellBeingCast.OwnerLocationController != null && this.SpellBeingCast.OwnerLocationController.IsBreach)
            {
                this.CastingBreaches = this.SpellBeingCast.OwnerBreachControllers;
            }
        }

		public override IEnumerator DoActionUsingCoroutines()
		{
			IEnumerator actionRoutine = null;

            // The spell keeps these breaches for the whole cast and has them reset to null at the
            // end.
            this.SpellBeingCast.SetCastingBreaches(this.CastingBreaches);

            // discard it first if it should go to the bin
            if ( this.DiscardSpell && !this.SpellBeingCast.DelayedTargeting )
            {
                // Only the first WhilePreppedActivation tied to this spell is deactivated, and
                // this happens before the move.
                Activation spellToDeactivate = GameController.Activations.Where(a => a is WhilePreppedActivation && (a as WhilePreppedActivation).SpellWithEffect == this.SpellBeingCast).FirstOrDefault();
                if (spellToDeactivate != null)
                    GameController.Deactivate(this, spellToDeactivate.ToEnumerable());

                GameAction ga = GameController.MoveCard( this, this.SpellBeingCast, this.SpellBeingCast.OwnerTurnTakerController.Discard, reason: MoveCardReason.CastSpell );
				actionRoutine = GameController.DoAction( ga );

				// The routine is passed to ExhaustCoroutine and also yielded, so the cast waits
				// for the move to finish before it journals.
				GameController.ExhaustCoroutine( actionRoutine );
				yield return GameController.StartCoroutine( actionRoutine );
            }

            DamageTarget damageTarget = ( DamageTarget != null ) ? DamageTarget.DamageTarget : null;
            List<Breach> breaches = ( CastingBreaches != null ) ? CastingBreaches.Select( b => b.Breach ).ToList() : null;
            BaseController prevSource = SourceController;
            // When a CastSpellActivation started the cast, the journal credits that activation's
            // own source instead of the activation.
            if(SourceController is CastSpellActivation)
            {
                prevSource = (SourceController as CastSpellActivation).SourceController;
            }
            GameController.Journal.RecordCastSpellJournalEntry( Game, MageCastingSpell.Mage, SpellBeingCast.PlayerCard, DiscardSpell, damageTarget, breaches, SpellBeingCast.DelayedTargeting, prevSource?.BaseModel );

            // run the delayed cast's effects
            if (SpellBeingCast.DelayedTargeting)
            {
                // Delayed casts get the breaches and the activation but no damage target, and no
                // base damage is dealt on this path.
                actionRoutine = SpellBeingCast.DelayedTargetingCast( MageCastingSpell, CastingBreaches, this.SourceCastSpellActivation);
                GameController.ExhaustCoroutine( actionRoutine );
                yield return GameController.StartCoroutine( actionRoutine );
            }
            else
            {
                // cast it before damage
                if( SpellBeingCast.ShouldCastBeforeDamage )
                {
                    actionRoutine = SpellBeingCast.Cast( MageCastingSpell, DamageTarget, CastingBreaches );
                    GameController.ExhaustCoroutine( actionRoutine );
                    yield return GameController.StartCoroutine( actionRoutine );
                }

                // base damage
                if( !GameController.IsGameOver && SpellBeingCast.Damage != null )
                {
                    int damage = SpellBeingCast.Damage ?? 0;
                    // The mage is the damage source, this action is the controlling source, and
                    // the casting breaches are passed through.
                    actionRoutine = GameController.DealDamage( this, MageCastingSpell, damage, DamageTarget, null, CastingBreaches );
                    GameController.ExhaustCoroutine( actionRoutine );
                    yield return GameController.StartCoroutine( actionRoutine );
                }

                // cast it after damage
                if( !GameController.IsGameOver && !SpellBeingCast.ShouldCastBeforeDamage )
                {
                    actionRoutine = SpellBeingCast.Cast( MageCastingSpell, DamageTarget, CastingBreaches );
                    GameController.ExhaustCoroutine( actionRoutine );
                    yield return GameController.StartCoroutine( actionRoutine );
                }
            }

            // reset the cast breaches
            this.SpellBeingCast.SetCastingBreaches(null);
        }

		public override string ToString()
		{
			return string.Format( "[{0}: Spell={1}, DiscardSpell={2}]", GetType().Name, SpellBeingCast.Identifier, DiscardSpell );
		}
        public override string ToFriendlyString(bool past)
        {
            string discardSpellString = ".";
            string isWasString = past ? "was" : "is";
            // Example: past tense with DiscardSpell gives "<title> was cast, then the spell was
            // discarded."
            if (DiscardSpell)
            {
                discardSpellString = ", then the spell " + isWasString + " discarded.";
            }
            return string.Format("{0} {1} cast{2}", this.SpellBeingCast.Title, isWasString, discardSpellString);
        }
    }
}
