/*
 * Gives a nemesis minion a persistent effect that runs the Rageborne nemesis's strike and then the
 * base class's persistent effect. Each is started and yielded in turn, so the strike finishes
 * first.
 */
using System.Collections;
using System.Collections.Generic;

using Handelabra.AeonsEnd.Engine;
using Handelabra.AeonsEnd.Engine.Controller;
using Handelabra.AeonsEnd.Engine.Model;


namespace Handelabra.AeonsEnd.Engine.Controller
{
	public class AvatarOfWrathCardController : NemesisCardController
	{
		public AvatarOfWrathCardController(GameController gameController, NemesisCard nemesisCard) : base(gameController, nemesisCard)
		{

		}

        public override IEnumerator PersistentEffect()
        {
            // The as-cast needs the nemesis controller to be a RageborneNemesisController; for any
            // other nemesis it gives null.
            var routine = (this.NemesisController as RageborneNemesisController).RageborneStrike(true);
            this.GameController.ExhaustCoroutine(routine);
            yield return this.GameController.StartCoroutine(routine);

            routine = base.PersistentEffect();
            this.GameController.ExhaustCoroutine(routine);
            yield return this.GameController.StartCoroutine(routine);

            yield break;
        }
    }
}
