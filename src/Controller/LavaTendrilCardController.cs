using Handelabra.AeonsEnd.Engine.Model;
using Handelabra.AeonsEnd.Engine.Controller;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class LavaTendrilCardController : SpellPlayerCardController
    {
        public LavaTendrilCardController(GameController gameController, PlayerCard playerCard)
            : base(gameController, playerCard)
        {
        }

        /// <summary>
        /// Adds a trigger on top of the base spell triggers. It fires only while this spell sits in
        /// a breach, and only after the state changes to the end of casting for that breach's
        /// owner. It then deals 1 damage to each owner breach.
        /// </summary>
        public override void AddTriggers()
        {
            base.AddTriggers();

            /*
             * At the end of the casting phase of the player whose breach holds this spell, they deal 1 damage to each breach.
             */
            
            // "At the end of their casting phase..."
            AddTrigger<ChangeStateAction>((ChangeStateAction cs) => OwnerTurnTakerController != null && OwnerLocationController.IsBreach && cs.ToStateController.IsEndOfCasting && cs.ToStateController.OwnerTurnTakerController == OwnerBreachController.OwnerTurnTakerController,
                // "...they deal 1 damage to each breach."
                (ChangeStateAction cs) => GameController.DealDamage(this, MageController, 1, null, null, OwnerBreachControllers, null),
                TriggerTiming.After);
        }
    }
}
