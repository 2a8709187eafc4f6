/*
 * Defines a Crooked Mask minion's persistent effect. Gravehold gains 2 life, then Crooked Mask
 * deals 3 damage to the mage with the most current life, and the inherited persistent effect runs
 * last. When several mages are tied, a player selection among them picks the one who takes damage.
 * Otherwise the single candidate is used, and with no candidate nothing is damaged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.AeonsEnd.Engine;
using Handelabra.AeonsEnd.Engine.Model;
using Handelabra.AeonsEnd.Engine.Controller;
namespace Handelabra.AeonsEnd.Engine.Controller
{
		public class BedlamSageCardController : CrookedMaskNemesisCardController
		{
				public BedlamSageCardController (GameController gameController, NemesisCard nemesisCard) : base (gameController, nemesisCard)
				{
				}

				public override IEnumerator PersistentEffect ()
				{
						//"Gravehold gains 2 life and Crooked Mask deals 3 damage to the player with the highest current life.",
						IEnumerator persistentCoroutine = GameController.DoAction (GameController.GainLife (this, GraveholdController, 2), true, true);
						GameController.ExhaustCoroutine.Invoke (persistentCoroutine);
						yield return GameController.StartCoroutine (persistentCoroutine);
						// This is the candidate set tied on current life. It can hold several
						// mages, one mage, or none.
						IEnumerable<MageController> tiedMages = GameController.GetMageWithMostOrLeast (TurnTakerWithMostReason.CurrentLife, true);
						MageController mostLifeMage = null;
						//Use choice if more than one player tied
						if (tiedMages.Count () > 1) {
								List<SelectTurnTakerActivation> storedResults = new List<SelectTurnTakerActivation> ();
								persistentCoroutine = GameController.ActivateSelectTurnTaker (this, storedResults, tiedMages, SelectTurnTakerReason.SufferDamage, null, false, 3);
								GameController.ExhaustCoroutine.Invoke (persistentCoroutine);
								yield return GameController.StartCoroutine (persistentCoroutine);
								// GetSelectedMage reads the pick out of storedResults. If no mage
								// comes back, the null check below skips the damage.
								mostLifeMage = GetSelectedMage (storedResults);
						} else {
								// With zero candidates, FirstOrDefault yields null and the damage
								// step is skipped.
								mostLifeMage = tiedMages.FirstOrDefault ();
						}
						if (mostLifeMage != null) {
								persistentCoroutine = GameController.DealDamage (this, this, 3, mostLifeMage, null, null, null);
								GameController.ExhaustCoroutine.Invoke (persistentCoroutine);
								yield return GameController.StartCoroutine (persistentCoroutine);
						}
						// The inherited persistent effect runs only after this card's own heal and
						// damage steps.
						persistentCoroutine = base.PersistentEffect ();
						GameController.ExhaustCoroutine.Invoke (persistentCoroutine);
						yield return GameController.StartCoroutine (persistentCoroutine);
				}
		}
}
