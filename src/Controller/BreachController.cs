/*
 * Wraps a Breach model as a location controller, exposing its rotation, costs, open state and
 * adjacency, and adding damage from spells cast through it while it is open. Most properties read
 * straight from the Breach model, while costs and the focused-this-turn flag are asked of
 * GameController. When the model has an AdjustDamage value, the constructor registers a
 * damage-adjustment ask and AddTriggers adds a damage-source trigger. Both of these paths go
 * through ShouldAdjustDamage. PerformFocusBreach lowers the rotation by one and journals the
 * change, and PerformOpenBreach clears the rotation to null.
 */
using System.Collections.Generic;
using System.Linq;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class BreachController : LocationController
    {
        // Properties
        public LocationController OwnerLocation { get { return FindLocationController(Breach.OwnerLocation); } }
        public int? Rotation { get { return Breach.Rotation; } }
        public int? InitialRotation { get { return Breach.InitialRotation; } }
        public override string Title { get { return Breach.Title; } }
        public string ShortTitle { get { return Breach.ShortTitle; } }
        public int Number { get { return Breach.Number; } }
        public IEnumerable<Model.Rotation> Rotations { get { return Breach.Rotations; } }
        public int? AdjustDamage { get { return Breach.AdjustDamage; } }
        public bool IsOpen { get { return Breach.IsOpen; } }
        public bool HasBeenFocusedThisTurn { get { return GameController.HasBreachBeenFocusedThisTurn(this); } }
        
        public Breach Breach { get; private set; }
        public int? OpenCost { get { return GameController.GetBreachOpenCost(this); } }
        public int? FocusCost { get { return GameController.GetBreachFocusCost(this); } }
        /// <summary>
        /// Prefers the focus cost and falls back to the open cost only when the focus cost is null.
        /// </summary>
        public int? FocusOrOpenCost { get { return FocusCost ?? OpenCost; } }

        // May return null if there is no owner mage
        public override MageController OwnerMageController
        { 
            get
            {
                // A mage identifier stored on the breach itself takes precedence over the
                // inherited MageController.
                string mageIdentifier = Breach.MageIdentifier;
                if (mageIdentifier != null)
                    return GameController.FindMageController(mageIdentifier);

                return MageController;
            }
        }

        /// <summary>
        /// A breach counts as destroyed once its controller is among the out-of-game location's
        /// sub-location controllers.
        /// </summary>
        public bool IsDestroyed { get { return OutOfGame.SubLocationControllers.Contains(this); } }

        public List<BreachController> AdjacentBreaches
        {
            get
            {
                if (OwnerMageController != null)
                {
                    // This breach must appear in the owner's ordered list, since calling .Value on
                    // a missing index throws.
                    int myBreachNumber = OwnerMageController.OrderedBreachControllers.IndexOf(this).Value; 
                    List<BreachController>  result = new List<BreachController>();
                    
                    // ElementAtOrDefault gives null past either end, so the first breach gets only
                    // its right neighbour and the last only its left; for example, index 2 of 4
                    // yields the breaches at indexes 1 and 3.
                    BreachController breach = OwnerMageController.OrderedBreachControllers.ElementAtOrDefault(myBreachNumber - 1);
                    if (breach != null)
                        result.Add(breach);
                    
                    breach = OwnerMageController.OrderedBreachControllers.ElementAtOrDefault(myBreachNumber + 1);
                    if (breach != null)
                        result.Add(breach);
                    
                    return result;
                }

                // With no owner mage the result is null rather than an empty list.
                return null;
            }
        }

        /// <summary>
        /// A normal breach can be focused only while it is closed; subclasses may relax this.
        /// </summary>
        public virtual bool CanBeFocused { get { return !IsOpen; } }

        public BreachController(GameController gameController, Breach breach) : base(gameController, breach)
        {
            Breach = breach;

            // The ask is registered only for breaches with a damage adjustment, matching the
            // condition checked in AddTriggers.
            if (AdjustDamage.HasValue)
                AddToAskList(AskType.DamageAdjustmentAmount);
        }

        public override void AddTriggers()
        {
            // The trigger fires on adjustable damage whose source spell, source breaches and cast
            // activation pass ShouldAdjustDamage. With no cast action the activation is null, so
            // nothing is added; otherwise AdjustDamage.Value is added through a GameController
            // action.
            if (AdjustDamage.HasValue)
                AddDamageSourceTrigger(dd => dd.CanAmountBeAdjusted && ShouldAdjustDamage(dd.SourceSpellController, dd.SourceBreachControllers, dd.SourceCastSpellAction != null ? dd.SourceCastSpellAction.SourceCastSpellActivation : null), dd => GameController.DoAction(GameController.AdjustDamageAmount(this, dd, AdjustDamage.Value)));
        }

        public override string ToString()
        {
            return string.Format("[{0}: Title={1}, Number={2}, Owner={3}, Rotation={4}, InitialRotation={5}, AdjustDamage={6}]", GetType().Name, Title, Number, OwnerMageController?.Identifier, Rotation, InitialRotation, AdjustDamage);
        }

        public virtual string ToFriendlyString()
        {
            // Dereferences the owner mage without a null check, unlike ToString, which uses the
            // null-conditional operator.
            return OwnerMageController.Title + "'s " + Title;
        }

        public string GetBreachStateString()
        {
            string status = "Open";

            if (IsOpen == false)
            {
                // A rotation of 0 shows only the open cost; otherwise both costs are shown with
                // Rotation + 1 focuses left, so a rotation of 2 reads "(3 more to open)".
                if (Rotation == 0)
                    status = $"Cost to Open: {OpenCost}";
                else
                    status = $"Cost to Focus/Open: {FocusCost}/{OpenCost} ({Rotation + 1} more to open)";
            }

            return $"[{status}]";
        }

        #region Ask Review Methods
        public override int? AskForDamageAdjustmentAmount(int? damageAmount = null, SpellPlayerCardController spellToCast = null, DamageTargetController target = null, CastSpellActivation activation = null, bool duringCast = false, bool assumeMaximumPossible = true)
        {
            // Reports AdjustDamage only for a given spell that passes ShouldAdjustDamage against
            // that spell's owner breaches; every other case defers to the base answer.
            if (spellToCast != null && ShouldAdjustDamage(spellToCast, spellToCast.OwnerBreachControllers, activation))
                return AdjustDamage;

            return base.AskForDamageAdjustmentAmount(damageAmount, spellToCast, target, activation, duringCast, assumeMaximumPossible);
        }
        #endregion
        #region Breach Lifecycle

        /// <summary>
        /// Determines whether the breach should adjust damage for a given spell during a cast.
        /// </summary>
        private bool ShouldAdjustDamage(SpellPlayerCardController spellToCast, List<BreachController> breaches, CastSpellActivation activation = null)
        {
            // All four conditions must hold; a null activation means there is no cast in progress,
            // so no adjustment applies.
            return IsOpen && breaches !=null && breaches.Contains(this) && activation != null;
        }


        /// <summary>
        /// Call this method on Prep at the end of a Spell that is casting this Breach.
        /// </summary>
        public virtual void PerformFocusBreach()
        {
            // A breach with no rotation is left unchanged and nothing is journaled; a rotation of
            // 3 becomes 2 and is journaled as 3 to 2.
            if (Breach.Rotation.HasValue)
            {
                int originalRotation = Breach.Rotation.Value;
                int newRotation = Breach.Rotation.Value - 1;
                Breach.SetCurrentRotation(newRotation);

                Journal.RecordFocusBreachJournalEntry(GameController.Game, Breach, originalRotation, newRotation);
            }

        }

        /// <summary>
        /// Call this method on Prep at the end of a Spell that is casting this Breach.
        /// </summary>
        public virtual void PerformOpenBreach()
        {
            // Clears the rotation to null; this method does not record a journal entry.
            Breach.SetCurrentRotation(null);
        }

        #endregion
    }
}
