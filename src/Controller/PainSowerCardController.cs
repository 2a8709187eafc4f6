/*
 * Defines a Crooked Mask minion whose persistent effect deals 2 damage to a selected mage. A
 * breach is then focused among the other mages that have at least one closed breach, and finally
 * the inherited persistent effect runs. The damage step's stored selection feeds the exclusion
 * used for the breach choice.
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
		public class PainSowerCardController : CrookedMaskNemesisCardController
		{
				public PainSowerCardController (GameController gameController, NemesisCard nemesisCard) : base (gameController, nemesisCard)
				{
				}

				public override IEnumerator PersistentEffect()
				{
						//"Crooked Mask deals 2 damage to a player. A breach of another player with a closed breach is focused.",
						IEnumerable<MageController> viableMages; 
						List<SelectTargetActivation> storedResults = new List<SelectTargetActivation>();
						IEnumerator persistentCoroutine = GameController.SelectTargetAndDealDamage(this, this, 2, dt => dt.IsMage, SelectTargetReason.PlayerToSufferDamage, storedResults);
						GameController.ExhaustCoroutine.Invoke (persistentCoroutine);
						yield return GameController.StartCoroutine (persistentCoroutine);
						// These are the targets picked in the damage step. They are excluded from
						// the breach choice when there is more than one mage.
						IEnumerable<DamageTargetController> selectedMage = from st in storedResults
																						   select st.SelectedTarget;
						// With a single mage there is no other player, so that mage stays viable
						// whatever the state of its breaches.
						if (MageControllers.Count () > 1)
								viableMages = MageControllers.Where (mc => mc.BreachControllers.Any (bc => !bc.IsOpen) && !selectedMage.Contains (mc));
						else
								viableMages = MageControllers;

						// If no mage qualifies, focusing is skipped and only the inherited effect
						// follows.
						if (viableMages.Any ()) {
								// Any breach owned by a viable mage passes this filter.
								persistentCoroutine = GameController.SelectAndFocusBreach (this, bc => viableMages.Contains (bc.OwnerMageController));
								GameController.ExhaustCoroutine.Invoke (persistentCoroutine);
								yield return GameController.StartCoroutine (persistentCoroutine);
						}
						persistentCoroutine = base.PersistentEffect ();
						GameController.ExhaustCoroutine.Invoke (persistentCoroutine);
						yield return GameController.StartCoroutine (persistentCoroutine);
				}

				
		}
}
