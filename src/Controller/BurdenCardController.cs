/*
 * A Crooked Mask nemesis card. When played, it spreads one corruption into the decks of chosen
 * mages and then has a breach focused.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.AeonsEnd.Engine;
using Handelabra.AeonsEnd.Engine.Controller;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
	public class BurdenCardController : CrookedMaskNemesisCardController
	{
		public BurdenCardController(GameController gameController, NemesisCard nemesisCard)
			: base(gameController, nemesisCard)
		{

		}

		public override IEnumerator Play()
		{
			// MageControllers is converted to a TurnTakerController list for the selection, with 2
			// passed as the selection number. Each chosen turn taker's deck receives one
			// corruption through the CrookedMask controller.
			IEnumerator coroutine = GameController.SelectTurnTakersAndDoAction(
				this,
				MageControllers.ToList<TurnTakerController>(),
				(tt) => CrookedMask.CrookedMaskGainCorruption(tt.Deck, 1),
				SelectTurnTakerReason.NemesisUnique,
				null,
				2,
				null,
				false,
				false,
				null
				);
			GameController.ExhaustCoroutine(coroutine);
			yield return GameController.StartCoroutine(coroutine);

			// The predicate accepts every breach, so no breach is filtered out of the focus
			// choice.
			coroutine = GameController.SelectAndFocusBreach(
				this,
				(b) => true,
				null,
				null
				);
			GameController.ExhaustCoroutine(coroutine);
			yield return GameController.StartCoroutine(coroutine);
		}
	}
}
