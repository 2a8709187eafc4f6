/*
 * Lets a gem card give aether to its owning mage when it is played, through the pre-play hook it
 * turns on.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.AeonsEnd.Engine;
using Handelabra.AeonsEnd.Engine.Controller;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class GemPlayerCardController : PlayerCardController
    {
        public override bool UsesPrePlay
        {
            get { return true; }
        }

        public GemPlayerCardController(GameController gameController, PlayerCard playerCard)
            : base(gameController, playerCard)
        {
        }

        public override IEnumerator PrePlay()
        {
            // A gem with no aether value gains nothing; otherwise the whole value, such as 2 for a
            // gem whose Aether is 2, goes to the owning mage in one action.
            if (this.Aether != null)
            {
                GameAction action = GameController.GainAether(this, OwnerMageController, Aether.Value, null);
                IEnumerator coroutine = GameController.DoAction(action);
                GameController.ExhaustCoroutine(coroutine);
                yield return GameController.StartCoroutine(coroutine);
            }
        }
    }
}
