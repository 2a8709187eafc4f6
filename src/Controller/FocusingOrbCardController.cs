/*
 * When played, this relic offers a choice of two effects: focus a closed breach, or destroy itself
 * so Gravehold gains 3 life. Each effect carries a condition for whether it can be chosen, and the
 * chosen effect runs through its private response coroutine.
 */
using Handelabra.AeonsEnd.Engine.Controller;
using Handelabra.AeonsEnd.Engine.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.AeonsEnd.Engine.Controller
{
	public class FocusingOrbCardController : PlayerCardController
	{
        public FocusingOrbCardController(GameController gameController, PlayerCard playerCard)
            : base(gameController, playerCard)
        {
        }

        #region Overrid Methods
        public override IEnumerator Play()
        {
            // A breach counts as focusable when it is not open, so with every breach open the
            // focus option is unavailable.
            Func<bool> canFocus = ()=>GameController.BreachControllers.Any((BreachController bc)=>!bc.IsOpen);

            Effect focus = new Effect(GameController, "Focus any player's breach", FocusResponse, canFocus);
            Effect destroy = new Effect(GameController, "Destroy this. Gravehold gains 3 life", GraveholdResponse,
                () => GraveholdController.Life.HasValueLessThanOrEqualTo(GraveholdController.MaxLife.Value - 3) || !canFocus());
            IEnumerator selectCoroutine = GameController.ActivateSelectEffect(this, new Effect[] { focus, destroy});
            GameController.ExhaustCoroutine(selectCoroutine);
            yield return GameController.StartCoroutine(selectCoroutine);
        }

        private IEnumerator FocusResponse()
        {
            List<SelectBreachActivation> storedResults = new List<SelectBreachActivation>();
            // The filter accepts every breach, so the selection alone decides which one is
            // focused.
            IEnumerator focusCoroutine = GameController.SelectAndFocusBreach(this, (BreachController bc)=>true, storedResults);
            GameController.ExhaustCoroutine(focusCoroutine);
            yield return GameController.StartCoroutine(focusCoroutine);
        }
        private IEnumerator GraveholdResponse()
        {
            // The destroy resolves before the heal.
            GameAction destroy = GameController.DestroyCard(this, this, MageController);
            IEnumerator destroyCoroutine = GameController.DoAction(destroy);
            GameController.ExhaustCoroutine(destroyCoroutine);
            yield return GameController.StartCoroutine(destroyCoroutine);

            GameAction heal = GameController.GainLife(this, GraveholdController, 3);
            destroyCoroutine = GameController.DoAction(heal);
            GameController.ExhaustCoroutine(destroyCoroutine);
            yield return GameController.StartCoroutine(destroyCoroutine);
        }
        #endregion
    }
}
