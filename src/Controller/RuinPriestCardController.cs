/*
 * Defines a Crooked Mask minion whose persistent effect has a chosen player discard up to 3
 * non-corruption cards from hand. That player then gains 3 corruptions in hand, and the inherited
 * persistent effect runs last.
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
		public class RuinPriestCardController : CrookedMaskNemesisCardController
		{
				public RuinPriestCardController (GameController gameController, NemesisCard nemesisCard) : base (gameController, nemesisCard)
				{
				}

				public override IEnumerator PersistentEffect ()
				{
						//"Players discard up to 3 non-[corruption] cards.",
						List<SelectTurnTakerActivation> storedResults = new List<SelectTurnTakerActivation>();
						// The card filter accepts any non-nemesis card and any nemesis card that
						// is not a corruption, so corruptions cannot be discarded here. The chosen
						// mage is recorded in storedResults for the corruption step.
						IEnumerator persistentCoroutine = GameController.SelectTurnTakersAndDoAction(this, MageControllers.ToList<TurnTakerController>(), ttc => GameController.SelectAndDiscardCardsFromHand(this, ttc.ToMage(), null, 3, ttc.ToMage().ToEnumerable<MageController>(), false, cc => !cc.IsNemesisCard || !cc.ToNemesisCard().IsCorruption), SelectTurnTakerReason.DiscardCards, storedResults, 1, null, false, true, 3);
						GameController.ExhaustCoroutine.Invoke (persistentCoroutine);
						yield return GameController.StartCoroutine (persistentCoroutine);
						//"The selected player gains 3 corruptions in their hand.",
						MageController choseMage = GetSelectedMage (storedResults);
						// If no mage was selected, the corruptions are skipped and only the
						// inherited effect runs.
						if(choseMage != null)
						{
								persistentCoroutine = CrookedMask.CrookedMaskGainCorruption(choseMage.Hand, 3);
								GameController.ExhaustCoroutine.Invoke (persistentCoroutine);
								yield return GameController.StartCoroutine (persistentCoroutine);
						}
						persistentCoroutine = base.PersistentEffect ();
						GameController.ExhaustCoroutine.Invoke (persistentCoroutine);
						yield return GameController.StartCoroutine(persistentCoroutine);
				}
		}

}
