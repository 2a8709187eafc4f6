/*
 * Resolves a nemesis card that offers a choice of two effects: two unleashes followed by 3 damage
 * to Gravehold, or returning a minion from the nemesis discard pile to play. Play builds both
 * Effect objects and hands them to ActivateSelectEffect. The chosen effect's response method then
 * runs its actions one after another through DoAction, yielding each before the next starts.
 */
using System.Collections;
using Handelabra.AeonsEnd.Engine.Model;
using System.Linq;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class AwakenCardController : NemesisCardController
    {
        public AwakenCardController(GameController gameController, NemesisCard nemesisCard)
            : base(gameController, nemesisCard)
        {
        }

        public override IEnumerator Play()
        {
            // Choose one - Unleash twice and Gravehold suffers 3 damage;
            var effect1 = new Effect(this.GameController,
                                     "Unleash twice and Gravehold suffers 3 damage",
                                     UnleashGraveholdResponse);

            // LastOrDefault takes the last minion in the discard's card order, or null when the
            // discard holds no minion nemesis card.
            var minion = this.NemesisController.Discard.CardControllers.Where(cc => cc.IsNemesisCard && cc.ToNemesisCard().IsMinion).LastOrDefault();
            
            // When minion is null the title reads with a blank name, but the availability check
            // keeps this effect from being chosen in that case.
            var effect2 = new Effect(this.GameController,
                                     "Place " + minion?.Title + " back into play",
                                     MinionResponse,
                                     () => minion != null);

            var coroutine = this.GameController.ActivateSelectEffect(this, new Effect[] {effect1, effect2});
            this.GameController.ExhaustCoroutine(coroutine);
            yield return this.GameController.StartCoroutine(coroutine);
        }

        private IEnumerator UnleashGraveholdResponse()
        {
            // The two unleashes are separate actions, and each is yielded before the next is
            // built.
            var unleashAction = this.GameController.Unleash(this);

            var coroutine = this.GameController.DoAction(unleashAction);
            this.GameController.ExhaustCoroutine(coroutine);
            yield return this.GameController.StartCoroutine(coroutine);

            unleashAction = this.GameController.Unleash(this);

            coroutine = this.GameController.DoAction(unleashAction);
            this.GameController.ExhaustCoroutine(coroutine);
            yield return this.GameController.StartCoroutine(coroutine);

            // This card deals the damage to Gravehold only after both unleashes have been yielded.
            coroutine = this.GameController.DealDamage(
                this,
                this,
                3,
                GraveholdController);

            this.GameController.ExhaustCoroutine(coroutine);
            yield return this.GameController.StartCoroutine(coroutine);
        }

        private IEnumerator MinionResponse()
        {
            // The discard is searched again when the effect resolves rather than reusing the
            // minion found in Play, so the card played is whichever minion is last in the discard
            // now.
            var minion = this.NemesisController.Discard.CardControllers.Where(cc => cc.IsNemesisCard && cc.ToNemesisCard().IsMinion).LastOrDefault();
          
            if (minion != null)
            {
                var playCardAction = this.GameController.PlayCard(this, minion);
                var coroutine = this.GameController.DoAction(playCardAction);
                this.GameController.ExhaustCoroutine(coroutine);
                yield return this.GameController.StartCoroutine(coroutine);
            }
            else
            {
                // Reached only if the discard no longer holds a minion; nothing is played and the
                // effect ends.
                Log.Warning("Could not find a minion in the discard!");
            }
        }
    }
}
