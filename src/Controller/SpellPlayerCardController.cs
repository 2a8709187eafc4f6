using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    /// <summary>
    /// This class is the controller for a spell card.
    /// This default class has implementation for prep and cast of a spell that is localized to one breach.
    /// The prep and cast method can be overridden/extended in the child class to implement new behavior.
    /// </summary>
    public class SpellPlayerCardController : PlayerCardController, IDamageSource
    {
        /// <summary>
        /// When null, the owner breaches come from the card's locations. Once set, the given list
        /// overrides them.
        /// </summary>
        private List<BreachController> _castingBreaches;

        public SpellPlayerCardController(GameController gameController, PlayerCard playerCard) : base(gameController, playerCard)
        {
            _castingBreaches = null;
        }

        public BreachController OwnerBreachController
        {
            get
            {
                // With several breaches, this takes the highest-numbered one. It is null when
                // there are none.
                return OwnerBreachControllers.LastOrDefault();
            }
        }

        public List<BreachController> OwnerBreachControllers
        {
            get
            {
                if (_castingBreaches != null)
                    return _castingBreaches;

                // Sorted by breach number so that "last" is well defined.
                return OwnerLocationControllers.Where(l => l.IsBreach).Cast<BreachController>().OrderBy(b => b.Number).ToList();
            }
        }

        public virtual bool HasActiveWhilePreppedEffect { get { return false; } }
        public virtual bool HasPassiveWhilePreppedEffect { get { return false; } }
        public virtual bool ShouldCastBeforeDamage { get { return false; } }

        //Extend/Override to change or add this functionality
        public virtual IEnumerator Prep()
        {
            IEnumerator prepBreachCoroutine = null;
            if (HasActiveWhilePreppedEffect)
            {
                // The active effect is handed to the game controller here. Only the passive effect
                // runs inline during prep.
                GameController.ActivateWhilePrepped(this, this);

            }

            if (HasPassiveWhilePreppedEffect)
            {
                prepBreachCoroutine = ActivatePassiveWhilePrepped();
                GameController.ExhaustCoroutine(prepBreachCoroutine);
                yield return GameController.StartCoroutine(prepBreachCoroutine);
            }
        }

        /// <summary>
        /// Used to control delayed targeting on a spell. Only used by the Lightning Bolt specialist spells.
        /// Returns false if we can cast directly, meaning delayed targeting is handled elsewhere
        /// </summary>
        public virtual bool DelayedTargeting { get { return false; } }
        /// <summary>
        /// The default does nothing; spells using delayed targeting override this.
        /// </summary>
        public virtual IEnumerator DelayedTargetingCast(MageController mageController, List<BreachController> castingBreaches, CastSpellActivation sourceActivaiton = null)
        {
            yield return null;
        }

        // Override to change how offense works for the spell
        public virtual IEnumerator Cast(MageController mageController, DamageTargetController damageTarget, List<BreachController> breaches)
        {
            yield return null;
        }

        /// <summary>
        /// Returns whether the prepped breach effect can be resolved given the current controller
        /// </summary>
        public virtual bool CanResolveWhilePreppedEffect(MageController mageController)
        {
            return false;
        }

        /// <summary>
        /// Effect that resolves when this spell is prepped on the indicated breach. Must return an enumerator that makes some sort of progress.
        /// </summary>
        public virtual IEnumerator WhilePreppedEffect()
        {
            yield return null;
        }

        /// <summary>
        /// Effect that resolves on game start if this card is prepped on a breach.
        /// </summary>
        public virtual IEnumerator ActivatePassiveWhilePrepped()
        {
            yield return null;
        }

        /// <summary>
        /// Paremter used to store the breaches that should cast this spell. This can be set by the controller rather than the model.
        /// This functionality was originally implemented for the Void Vortex specialist spell.
        /// </summary>

        public void SetCastingBreaches(List<BreachController> breaches)
        {
            // Passing null restores the location-based owner breaches.
            _castingBreaches = breaches;
        }
    }
}
