/*
 * Base class for Wayward One nemesis cards. It gives them an alignment that subclasses can
 * override, typed access to the nemesis controller, and a spell-alignment check.
 */
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class WaywardOneNemesisCardController : NemesisCardController
    {
        /// <summary>
        /// This defaults to null, and subclasses such as BlinkingTerror override it with a number.
        /// </summary>
        public virtual int? Alignment
        {
            get
            {
                return null;
            }
        } 

        public WaywardOneNemesisCardController(GameController gameController, NemesisCard nemesisCard) 
            : base(gameController, nemesisCard)
        {
        }

        /// <summary>
        /// The `as` cast returns null unless the nemesis is a WaywardOneNemesisController.
        /// </summary>
        protected WaywardOneNemesisController WaywardOne
        {
            get { return (NemesisController as WaywardOneNemesisController); }
        }

        /// <summary>
        /// The check is passed straight to the nemesis controller, and subclasses call it with
        /// WaywardOne itself as the target.
        /// </summary>
        public bool IsSpellAligned(SpellPlayerCardController spell, DamageTargetController target)
        {
            return WaywardOne.IsSpellAligned(spell, target);
        }
    }
}
