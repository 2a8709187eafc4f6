/*
 * Implements a Crooked Mask nemesis card's play effect. Players are chosen to gain 2 corruptions
 * in their decks, and then each chosen player whose controller reports CanGainLife gains 1 life.
 * The selection step writes the chosen turn takers into storedResults, and the healing query reads
 * that list. Healing therefore depends on the selection being yielded first.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.AeonsEnd.Engine;
using Handelabra.AeonsEnd.Engine.Model;
using Handelabra.AeonsEnd.Engine.Controller;
namespace Handelabra.AeonsEnd.Engine.Controller
{
		public class AfflictCardController : CrookedMaskNemesisCardController
		{
				public AfflictCardController (GameController gameController, NemesisCard nemesisCard) : base (gameController, nemesisCard)
				{
				}

				public override IEnumerator Play()
				{
						//"Chosen players gain 2 corruptions in their deck. Those players that can gain life gain 1 life.",
						List<SelectTurnTakerActivation> storedResults = new List<SelectTurnTakerActivation>();
						// Each selected turn taker's deck receives 2 corruptions through the
						// Crooked Mask controller. Each selection is appended to storedResults for
						// the healing pass below.
						IEnumerator coroutine = GameController.SelectTurnTakersAndDoAction (this, MageControllers.ToList<TurnTakerController>(), ttc => CrookedMask.CrookedMaskGainCorruption (ttc.Deck, 2), SelectTurnTakerReason.NemesisUnique, storedResults, 2, null, false, true, 2);
						GameController.ExhaustCoroutine.Invoke (coroutine);
						yield return GameController.StartCoroutine (coroutine);
						// Each selected turn taker is cast to MageController. A failed cast gives
						// null and is dropped, and so is any mage that cannot gain life.
						IEnumerable<MageController> mages = from st in storedResults
												 select st.SelectedTurnTaker as MageController into mc
												 where mc != null && mc.CanGainLife
												 select mc;
						foreach (MageController mage in mages) {
								IEnumerator healCoroutine = GameController.DoAction (GameController.GainLife (this, mage, 1), true, true);
								GameController.ExhaustCoroutine.Invoke (healCoroutine);
								yield return GameController.StartCoroutine (healCoroutine);
						}
				}
		}
}
