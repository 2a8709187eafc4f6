/*
 * Implements a nemesis card that, when played, performs the Rageborne strike through the nemesis
 * controller.
 */
using System.Collections.Generic;
using Handelabra.AeonsEnd.Engine.Model;
using System.Collections;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class CleaveCardController : NemesisCardController
    {

        public CleaveCardController(GameController gameController, NemesisCard nemesisCard) 
            : base(gameController, nemesisCard)
        {
        }

        public override IEnumerator Play()
        {      
            // The `as` cast yields null unless the nemesis is a RageborneNemesisController, so
            // this card needs that nemesis.
            IEnumerator coroutine = (NemesisController as RageborneNemesisController).RageborneStrike(true);
            GameController.ExhaustCoroutine(coroutine);
            yield return GameController.StartCoroutine(coroutine);
        }
    }
}
