/*
 * Carries a damage amount from a source to a target and, when run, lowers the target's life by
 * that amount and journals it. Before it runs, other actions may change the amount through
 * SetAmount, which refuses once CanAmountBeAdjusted is false. When no breaches are given and the
 * source is a spell sitting in a breach, that spell's breaches are used. A null target is shown as
 * Gravehold in text but takes nothing in DoAction.
 */
using System.Collections.Generic;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class DealDamageAction : GameAction
    {
		public IDamageSource DamageSource { get; protected set; }
        public DamageTargetController DamageTarget { get; protected set; }
        public int Amount { get; protected set; }
        /// <summary>
        /// Holds either the list passed in or, for a spell source in a breach, that spell's owner
        /// breaches. Otherwise it is null.
        /// </summary>
        public List<BreachController> SourceBreachControllers { get; private set; }
        public bool CanAmountBeAdjusted { get; private set; }
        /// <summary>
        /// Public setter; DoAction does not read it.
        /// </summary>
        public DealDamageAction OriginalDamageAction { get; set; }
		/// <summary>
		/// Returns the source itself when it is a spell controller, otherwise the spell of the
		/// source cast-spell action, otherwise null.
		/// </summary>
		public SpellPlayerCardController SourceSpellController
		{
			get
			{
				if ( SourceController is SpellPlayerCardController )
				{
					return SourceController as SpellPlayerCardController;
				}

				if ( SourceCastSpellAction != null )
				{
					return SourceCastSpellAction.SpellBeingCast;
				}

				return null;
			}
		}

        public DealDamageAction( GameController gameController, BaseController source, IDamageSource damageSource, int amount, DamageTargetController target = null, List<BreachController> sourceBreachControllers = null, bool canAmountBeAdjusted = true, DealDamageAction originalDamageAction = null ) : base( gameController, source )
        {
			DamageSource = damageSource;
            Amount = amount;
            DamageTarget = target;
            SourceBreachControllers = sourceBreachControllers;
            CanAmountBeAdjusted = canAmountBeAdjusted;
            OriginalDamageAction = originalDamageAction;

            // Only runs when no breaches were passed in, so explicitly given breaches always take
            // precedence.
            if (sourceBreachControllers == null && source is SpellPlayerCardController)
            {
                SpellPlayerCardController castingSpell = source as SpellPlayerCardController;
                if (castingSpell.OwnerLocationController is BreachController)
                {
                    SourceBreachControllers = castingSpell.OwnerBreachControllers;
                }
            }
		}

		public override void DoAction()
		{
            if ( DamageTarget != null )
            {
                // A target without a life value takes nothing. Mages are skipped silently, and
                // other targets log a warning.
                if ( DamageTarget.Life != null )
                {
                    // Zero and negative amounts change nothing and only warn, so reducing damage
                    // to zero or below stops it entirely.
                    if ( Amount > 0 )
                    {
						// Example: life 10 and Amount 4 sets life to 6. There is no floor in this
						// code, so 3 life taking 5 passes -2 to SetLife.
						DamageTarget.DamageTarget.SetLife( DamageTarget.DamageTarget.Life.Value - Amount );
						GameController.Journal.RecordDealDamageJournalEntry( Game, DamageSource.BaseModel, Amount, DamageTarget.DamageTarget );
					}
                    else if ( Amount == 0 )
                    {
                        Log.Warning( GetType().Name + " tried to deal 0 damage." );
                    }
                    else
                    {
                        Log.Warning( GetType().Name + " tried to deal negative damage!" );
                    }
                }
                else if (!(DamageTarget is MageController))
                {
                    Log.Warning( this.GetType().Name + " tried to deal damage to a DamageTarget that had no Life value." );
                }
            }
            else
            {
                Log.Warning( GetType().Name + " could not deal damage because DamageTarget was null!" );
            }
		}

		public override string ToString()
		{
            string targetId = "Gravehold";
            if (DamageTarget != null)
            {
                targetId = DamageTarget.Identifier;
            }
			return string.Format( "[{0}: Card={1}, Amount={2}, Target={3}]", GetType().Name, DamageSource.Identifier, Amount, targetId );
		}

        public override string ToFriendlyString(bool past)
        {
            string targetTitle = "Gravehold";
            string lifeString = "";
            if(DamageTarget != null)
            {
                targetTitle = DamageTarget.Title;
                // only do life string if DamageTarget is not an exhausted mage
                if (!(DamageTarget is MageController) || !(DamageTarget as MageController).IsExhausted)
                {
                    lifeString = $" They are now at {DamageTarget.Life} life.";
                }
            }
            string dealsString = past ? "dealt" : "deals";
            return $"{DamageSource.Title} {dealsString} {targetTitle} {Amount} damage.{lifeString}";
        }

        /// <summary>
        /// Both the amount and the lock change only while the action is adjustable. Passing
        /// canBeAdjusted false makes this the last change accepted.
        /// </summary>
        public void SetAmount(int newDamageAmount, bool canBeAdjusted = true)
        {
            if(this.CanAmountBeAdjusted)
            {
                this.Amount = newDamageAmount;
                this.CanAmountBeAdjusted = canBeAdjusted;
            }
            else
            {
                Log.Warning("Attempted to adjust the amount of the damage, but the amount can no longer be adjusted.");
            }
        }
		
    }
}
