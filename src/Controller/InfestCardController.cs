/*
 * Defines a Carapace Queen card whose play offers a choice between two effects. One runs the
 * nemesis unique action twice, and the other deals 4 damage to a selected mage target.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.AeonsEnd.Engine;
using Handelabra.AeonsEnd.Engine.Model;
using Handelabra.AeonsEnd.Engine.Controller;
namespace Handelabra.AeonsEnd.Engine.Controller
{
		public class InfestCardController : CarapaceQueenNemesisCardController
		{
				public InfestCardController (GameController gameController, NemesisCard nemesisCard) : base (gameController, nemesisCard)
				{
				}

				public override IEnumerator Play ()
				{
						// Effects take lambdas, so neither coroutine is created until
						// ActivateSelectEffect runs the chosen one.
						Effect infestEffect1 = new Effect (GameController, "Carapace Queen Swarms twice", () => SwarmTwiceResponse (), null);
						// The dt.IsMage filter limits the 4 damage to mage targets.
						Effect infestEffect2 = new Effect (GameController, "Any player suffers 4 damage", () => GameController.SelectTargetAndDealDamage (this, this, 4, dt => dt.IsMage, SelectTargetReason.PlayerToSufferDamage), null);
						IEnumerator playCoroutine = GameController.ActivateSelectEffect (this, new Effect[] { infestEffect1, infestEffect2 });
						GameController.ExhaustCoroutine.Invoke (playCoroutine);
						yield return GameController.StartCoroutine (playCoroutine);
				}

				/// <summary>
				/// This runs NemesisUniqueAction twice in sequence, which the first effect's label
				/// describes as swarming twice. The second action is only created after the first
				/// has been yielded.
				/// </summary>
				IEnumerator SwarmTwiceResponse ()
				{
						IEnumerator swarmCoroutine1 = GameController.DoAction (GameController.NemesisUniqueAction (this), true, true);
						GameController.ExhaustCoroutine.Invoke (swarmCoroutine1);
						yield return GameController.StartCoroutine (swarmCoroutine1);
						IEnumerator swarmCoroutine2 = GameController.DoAction (GameController.NemesisUniqueAction (this), true, true);
						GameController.ExhaustCoroutine.Invoke (swarmCoroutine2);
						yield return GameController.StartCoroutine (swarmCoroutine2);
				}
		}

}
