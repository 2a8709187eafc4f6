/*
 * Destroys one breach in three steps. First it cancels any activation of that breach. Next it
 * discards each card the breach holds, one at a time. Last it moves the breach location from its
 * owner mage's breach area into the out-of-game area. Running as a coroutine makes each discard
 * finish before the next starts, and all discards finish before the breach is moved.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.AeonsEnd.Engine.Controller;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class DestroyBreachAction : GameAction
    {
        public LocationController BreachToDestroy { get; protected set; }

        public override bool ShouldUseCoroutines => true;

        public DestroyBreachAction(GameController gameController, BaseController source, LocationController breachToDestroy) : base(gameController, source)
        {
            BreachToDestroy = breachToDestroy;
        }

        public override IEnumerator DoActionUsingCoroutines()
        {
            // The match is on the breach itself, so only an activation tied to this breach is
            // deactivated.
            var breachActivation = FindActivations<BreachActivation>((a) => (a.BreachToActivate == BreachToDestroy));

            // deactivate it if there is one
            if (breachActivation != null)
            {
                GameController.Deactivate(this, breachActivation);
            }

            // discard every card
            foreach (var card in BreachToDestroy.CardControllers)
            {
                // discard the card
                var discardCoroutine = GameController.DiscardCard(this, card, null, false, null);
                GameController.ExhaustCoroutine(discardCoroutine);
                // Each discard is started and awaited in turn, so all cards have left the breach
                // before it is moved out of the game.
                yield return GameController.StartCoroutine(discardCoroutine);
            }

            // destroy the sublocation
            OutOfGame.AddSubLocation(BreachToDestroy);
            // The breach is added to OutOfGame first and then removed from the breach area of the
            // mage that owns it.
            BreachToDestroy.OwnerMageController.BreachArea.RemoveSubLocation(BreachToDestroy);
        }

        public override string ToString()
        {
            return "[" + this.GetType().Name + ": LocationToDestroy=" + BreachToDestroy.Identifier + "]";
        }

        public override string ToFriendlyString(bool past)
        {
            string verbTense = past ? "was" : "is";
            return BreachToDestroy.Title + " " + verbTense + " destroyed.";
        }
    }
}
