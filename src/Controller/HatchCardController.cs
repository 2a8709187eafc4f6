using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.AeonsEnd.Engine;
using Handelabra.AeonsEnd.Engine.Model;
using Handelabra.AeonsEnd.Engine.Controller;
namespace Handelabra.AeonsEnd.Engine.Controller
{
		public class HatchCardController : CarapaceQueenNemesisCardController
		{
				public HatchCardController (GameController gameController, NemesisCard nemesisCard) : base (gameController, nemesisCard)
				{
				}

				public override IEnumerator Play ()
				{
						//"Add a [husk] to CQ's [husk] Track for each card in the turn taker order discard pile.",
						int hatchQuantitiy = TurnOrderDiscard.NumberOfCards;
						IEnumerator addCoroutine = CarapaceQueen.AddHusks (hatchQuantitiy);
						GameController.ExhaustCoroutine.Invoke (addCoroutine);
						yield return GameController.StartCoroutine(addCoroutine);
				}
		}

}
