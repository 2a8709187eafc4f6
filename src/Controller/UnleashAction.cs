/*
 * Runs the nemesis's Unleash routine as a coroutine-based game action and describes the result in
 * present or past tense.
 */
using System.Collections;

namespace Handelabra.AeonsEnd.Engine.Controller
{
	public class UnleashAction : GameAction
	{
		public UnleashAction(GameController gameController, BaseController source) :
			base(gameController, source)
		{
		}

		public override bool ShouldUseCoroutines {
			get {
				return true;
			}
		}

		public override IEnumerator DoActionUsingCoroutines()
		{
			IEnumerator routine = NemesisController.Unleash();
			GameController.ExhaustCoroutine(routine);
			// Yielding the started coroutine makes this action wait for the Unleash routine before
			// it finishes.
			yield return GameController.StartCoroutine(routine);
		}

        public override string ToFriendlyString(bool past = true)
        {
            string isWas = past ? "unleashed" : "unleashes";

            return NemesisController.Title + " " + isWas + "!";
        }

		public override string ToString()
		{
			return "[" + GetType().Name + "]";
		}
	}
}
