/*
 * Defines a Carapace Queen nemesis card whose play effect plays the top card of the nemesis deck.
 * It does this through NemesisUniqueAction, wrapped in DoAction and run as a coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.AeonsEnd.Engine;
using Handelabra.AeonsEnd.Engine.Model;
using Handelabra.AeonsEnd.Engine.Controller;
namespace Handelabra.AeonsEnd.Engine.Controller
{
		public class EndlessThrongCardController : CarapaceQueenNemesisCardController
		{
				public EndlessThrongCardController (GameController gameController, NemesisCard nemesisCard) : base (gameController, nemesisCard)
				{
				}

				public override IEnumerator Play()
				{
						//"Play the top card of the nemesis deck.",
						IEnumerator persistentCoroutine = GameController.DoAction (GameController.NemesisUniqueAction (this), true, true);
						GameController.ExhaustCoroutine.Invoke (persistentCoroutine);
						// Play yields this single nested step and has no further effect.
						yield return GameController.StartCoroutine (persistentCoroutine);
				}
		}
}
