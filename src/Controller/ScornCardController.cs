/*
 * Gives a nemesis minion a persistent effect in which players choose between Gravehold suffering 3
 * damage and the nemesis unleashing twice. The base persistent effect runs after that choice. Each
 * option is an Effect wrapping a private coroutine, and both pass null for the availability
 * argument.
 */
using System.Collections;
using System.Collections.Generic;

using Handelabra.AeonsEnd.Engine;
using Handelabra.AeonsEnd.Engine.Controller;
using Handelabra.AeonsEnd.Engine.Model;


namespace Handelabra.AeonsEnd.Engine.Controller
{
	public class ScornCardController : NemesisCardController
	{
		public ScornCardController(GameController gameController, NemesisCard nemesisCard) : base(gameController, nemesisCard)
		{

		}

        public override IEnumerator PersistentEffect()
        {
            var graveholdDamage = new Effect(this.GameController, $"Gravehold suffers 3 damage", (() => GraveholdResponse()), null);

            var unleash = new Effect(this.GameController, $"Unleash twice", (() => UnleashResponse()), null);

            // The chosen option resolves fully before base.PersistentEffect starts, because the
            // selection routine is yielded first.
            var routine = this.GameController.ActivateSelectEffect(this, new Effect[] { graveholdDamage, unleash});
            this.GameController.ExhaustCoroutine(routine);
            yield return this.GameController.StartCoroutine(routine);

            routine = base.PersistentEffect();
            this.GameController.ExhaustCoroutine(routine);
            yield return this.GameController.StartCoroutine(routine);

            yield break;


        }

        /// <summary>
        /// Coroutine behind the first option: a single fixed 3-damage hit to Gravehold, with this
        /// card as both of the first two arguments.
        /// </summary>
        private IEnumerator GraveholdResponse()
        {
            var routine = this.GameController.DealDamage(this, this, 3, GraveholdController);
            this.GameController.ExhaustCoroutine(routine);
            yield return this.GameController.StartCoroutine(routine);
            yield break;
        }

        /// <summary>
        /// Coroutine behind the second option: two separate unleash actions. The second is built
        /// only after the first has resolved, so it sees the state the first left behind.
        /// </summary>
        private IEnumerator UnleashResponse()
        {
            var unleashAction = this.GameController.Unleash(this);
            var routine = this.GameController.DoAction(unleashAction);
            this.GameController.ExhaustCoroutine(routine);
            yield return this.GameController.StartCoroutine(routine);

            unleashAction = this.GameController.Unleash(this);
            routine = this.GameController.DoAction(unleashAction);
            this.GameController.ExhaustCoroutine(routine);
            yield return this.GameController.StartCoroutine(routine);
            yield break;
        }
    }
}
