/*
 * Runs the nemesis controller's unique action as a coroutine, passing along an optional number.
 * The friendly description comes from that controller's text. The number is not interpreted here;
 * PerformNemesisUniqueAction decides what it means.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class NemesisUniqueAction : GameAction
    {
        public int? NumberForAction { get; private set; }

        public NemesisUniqueAction(GameController gameController, BaseController source, int? numberForAction) : base(gameController, source)
        {
            NumberForAction = numberForAction;
        }

        public override bool ShouldUseCoroutines => true;
        public override IEnumerator DoActionUsingCoroutines()
        {
            // NumberForAction may be null and is forwarded unchanged.
            IEnumerator routine = NemesisController.PerformNemesisUniqueAction(NumberForAction);
            GameController.ExhaustCoroutine(routine);
            yield return GameController.StartCoroutine(routine);
        }

        public override string ToFriendlyString(bool past = true)
        {
            string actionText = this.NemesisController.NemesisUniqueActionString;
            return NemesisController.Title + " " + actionText + "!";
        }

        public override string ToString()
        {
            return "[" + this.GetType().Name + "]";
        }
    }
}
