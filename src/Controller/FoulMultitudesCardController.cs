/*
 * Defines a Carapace Queen card that raises her Husks' maximum HP to 2. Play sets the max life of
 * each Husk already on the track and then unleashes. A before-trigger raises MaxLife on targets
 * added later, and an end-of-turn trigger heals each Husk up to its max. A before-trigger on
 * leaving play sets each Husk's max life back to 1. The power plays the top nemesis card.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.AeonsEnd.Engine;
using Handelabra.AeonsEnd.Engine.Model;
using Handelabra.AeonsEnd.Engine.Controller;
namespace Handelabra.AeonsEnd.Engine.Controller
{
		public class FoulMultitudesCardController : CarapaceQueenNemesisCardController
		{
				public FoulMultitudesCardController (GameController gameController, NemesisCard nemesisCard) : base (gameController, nemesisCard)
				{
				}

				public override void AddTriggers ()
				{
						base.AddTriggers ();
						// This trigger matches every AddNemesisSpecificTargetAction. It runs
						// before the action resolves, so the raised MaxLife is set before the
						// target is added.
						AddTrigger<AddNemesisSpecificTargetAction> ((AddNemesisSpecificTargetAction nst) => true, IncreaseHuskLifeResponse, TriggerTiming.Before, TriggerPriority.Standard, false);
						// This trigger runs after any state change whose destination state is an
						// end of turn.
						AddTrigger<ChangeStateAction> ((ChangeStateAction cs) => cs.ToStateController.IsEndOfTurn, HealHuskResponse, TriggerTiming.After, TriggerPriority.Standard, false);
						// Only moves of this card from a play area to a non-play area count, so
						// moves between play areas leave the Husks unchanged.
						AddTrigger<MoveCardAction> ((MoveCardAction mc) => mc.CardBeingMoved == this && mc.FromLocationController.IsPlayArea && !mc.ToLocationController.IsPlayArea, RestoreHuskLifeResponse, TriggerTiming.Before, TriggerPriority.Standard, false);
				}

				public override IEnumerator Play ()
				{
						//"Carapace Queen's Husks have 2 maximum HP instead of 1",
						foreach (DamageTargetController husk in CarapaceQueen.HuskTrack) {
								IEnumerator maxLifeCoroutine = GameController.DoAction (GameController.SetMaxLife (this, husk, 2, true), true, true);
								GameController.ExhaustCoroutine.Invoke (maxLifeCoroutine);
								yield return GameController.StartCoroutine (maxLifeCoroutine);
						}
						//"Unleash",
						IEnumerator unleashCoroutine = GameController.DoAction(GameController.Unleash(this), true, true);
						GameController.ExhaustCoroutine.Invoke (unleashCoroutine);
						yield return GameController.StartCoroutine (unleashCoroutine);
				}

				public override IEnumerator PowerEffect ()
				{
						//"Play the top card of the nemesis deck."
						IEnumerator playCoroutine = GameController.DoAction(GameController.NemesisUniqueAction (this), true, true);
						GameController.ExhaustCoroutine.Invoke (playCoroutine);
						yield return GameController.StartCoroutine (playCoroutine);
				}

				IEnumerator IncreaseHuskLifeResponse (AddNemesisSpecificTargetAction nst)
				{
						//"Carapace Queen's Husks have 2 maximum HP instead of 1",
						nst.MaxLife = 2;
						yield return null;
				}

				IEnumerator HealHuskResponse (ChangeStateAction cs)
				{
						//"At the end of turn, restore the Husks to full HP",
						foreach (DamageTargetController husk in CarapaceQueen.HuskTrack) {
								// This is the HP each Husk is missing. For example, max 2 and life
								// 1 gives 1. Full Husks give 0 and are skipped.
								int damage = (int)husk.MaxLife - (int)husk.Life;
								
								if (damage > 0) {
										IEnumerator regainCoroutine = GameController.DoAction (GameController.GainLife (this, husk, damage), true, true);
										GameController.ExhaustCoroutine.Invoke (regainCoroutine);
										yield return GameController.StartCoroutine (regainCoroutine);
								}
						}
				}

				IEnumerator RestoreHuskLifeResponse (MoveCardAction mc)
				{
						//Reduce Husk HP back to 1 if Foul Multitudes is discarded
						foreach (DamageTargetController husk in CarapaceQueen.HuskTrack) {
								// Max life is set to 1 for each Husk currently on the track,
								// mirroring the loop in Play.
								IEnumerator maxLifeCoroutine = GameController.DoAction (GameController.SetMaxLife (this, husk, 1, true), true, true);
								GameController.ExhaustCoroutine.Invoke (maxLifeCoroutine);
								yield return GameController.StartCoroutine (maxLifeCoroutine);
						}
				}
		}

}
