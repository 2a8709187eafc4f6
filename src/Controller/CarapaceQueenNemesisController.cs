/*
 * Runs a nemesis whose threat is a track of husk targets held in the base class's nemesis-specific
 * target list. Setup adds husks through AddHusks, which runs one add-target action at a time, and
 * Unleash does the same. One trigger takes a husk off once damage leaves it at 0 life or less.
 * Another cancels any add made while 15 or more husks exist and deals 1 damage to Gravehold
 * instead. A damage-source trigger can spread a hit on one husk across several husks, at the cost
 * of 1 damage to the mage. The Swarms unique action and SwarmLevel both pick a tier from the husk
 * count, using the same thresholds of 3, 6, 10 and 12.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
	public class CarapaceQueenNemesisController : NemesisController
	{
		public const string HuskTargetIdentifier = "Husk";
		public const string HuskTargetTitle = "Husk";

		/// <summary>
		/// Returns whatever NemesisSpecificTargets returns, so code using either name works on the
		/// same husks; RemoveHusks takes from the front of it and the fourth Swarms tier takes the
		/// Last() entry.
		/// </summary>
		public List<DamageTargetController> HuskTrack
		{
			get
			{
				return NemesisSpecificTargets;
			}
		}

		public CarapaceQueenNemesisController(GameController gameController, Nemesis nemesis) : base(gameController, nemesis)
        {
        }

        public override IEnumerator SetupGame()
        {
			var addHusksCoroutine = AddHusks(2);
			GameController.ExhaustCoroutine(addHusksCoroutine);
			yield return GameController.StartCoroutine(addHusksCoroutine);
        }

        public override void AddTriggers()
		{
			// Runs after the damage resolves, so Life already reflects the hit; only targets on
			// the husk track are removed, and damage to any other target is ignored.
			AddTrigger<DealDamageAction>((DealDamageAction dd) => HuskTrack.Contains(dd.DamageTarget) && dd.DamageTarget.Life <= 0, (DealDamageAction dd) => RemoveHusk(dd.DamageTarget), TriggerTiming.After);

			// Checked before the add, only for adds this nemesis starts and only once the track
			// holds 15 or more; with 15 husks, a 16th add is cancelled and Gravehold takes 1
			// damage instead.
			AddTrigger<AddNemesisSpecificTargetAction>((AddNemesisSpecificTargetAction at) => at.SourceController == this && this.HuskTrack.Count >= 15,
				this.GraveholdDamageResponse, TriggerTiming.Before);

			AddDamageSourceTrigger((DealDamageAction dd) => ShouldSplitDamage(dd), (DealDamageAction dd) => SplitDamageResponse(dd));
		}

		/// <summary>
		/// Offers a split only for damage with no OriginalDamageAction that lands on a husk while
		/// at least two husks exist. When dd.Amount is 1 or less, the amount preview decides; a
		/// spell hit listed as 1 whose preview gives 3 still qualifies, while one previewing 1 does
		/// not.
		/// </summary>
		private bool ShouldSplitDamage(DealDamageAction dd)
		{
			CastSpellActivation castSpellActivation = dd.SourceCastSpellAction != null ? dd.SourceCastSpellAction.SourceCastSpellActivation : null;
			int? originalAmount = dd.Amount;
            // For damage from a spell activation, the preview gets null rather than dd.Amount,
            // leaving the amount to be worked out from the activation it is also passed.
            if (castSpellActivation != null)
                originalAmount = null;
			return HuskTrack.Contains(dd.DamageTarget) && HuskTrack.Count() > 1
                && dd.OriginalDamageAction == null && (dd.Amount <= 1 ? GameController.GetDamageAmountPreview(
                        originalAmount, dd.SourceSpellController, null, castSpellActivation, true, false) > 1
                    : true);
		}

		public override IEnumerator Unleash()
		{
            // Unleash adds 2 husks, or 3 on increased difficulty.
            int numberOfHusksToAdd = 2;
            if (IncreasedDifficulty)
                numberOfHusksToAdd = 3;

			IEnumerator addHusksCoroutine = AddHusks(numberOfHusksToAdd);
			GameController.ExhaustCoroutine(addHusksCoroutine);
			yield return GameController.StartCoroutine(addHusksCoroutine);
		}

		/// <summary>
		/// Each husk is a separate action run to the end before the next, so the 15-husk trigger
		/// rechecks the count every time; asking for 3 at 14 husks gives 1 husk and 2 damage to
		/// Gravehold.
		/// </summary>
		public IEnumerator AddHusks(int numberToAdd)
		{
			for (int i = 0; i < numberToAdd; i++)
			{
				GameAction addTargetAction = GameController.AddNemesisSpecificTarget(this, 1, HuskTargetIdentifier, HuskTargetTitle);
				IEnumerator addHuskCoroutine = GameController.DoAction(addTargetAction);
				GameController.ExhaustCoroutine(addHuskCoroutine);
				yield return GameController.StartCoroutine(addHuskCoroutine);
			}
			yield break;
		}

		public IEnumerator RemoveHusk(DamageTargetController huskToRemove)
		{
			GameAction removeTargetAction = GameController.RemoveNemesisSpecificTarget(this, huskToRemove);
			IEnumerator removeHuskCoroutine = GameController.DoAction(removeTargetAction);
			GameController.ExhaustCoroutine(removeHuskCoroutine);
			yield return GameController.StartCoroutine(removeHuskCoroutine);
			yield break;
		}

		/// <summary>
		/// Each pass removes whatever is first in the track at that moment, so earlier removals
		/// shift which husk comes next.
		/// </summary>
		public IEnumerator RemoveHusks(int numberToRemove)
		{
			for (int i = 0; i < numberToRemove; i++)
			{
				DamageTargetController first = HuskTrack.FirstOrDefault();
				GameAction removeTargetAction = GameController.RemoveNemesisSpecificTarget(this, first);
				IEnumerator removeHuskCoroutine = GameController.DoAction(removeTargetAction);
				GameController.ExhaustCoroutine(removeHuskCoroutine);
				yield return GameController.StartCoroutine(removeHuskCoroutine);
			}
			yield break;
		}

		/// <summary>
		/// Tiers by husk count, checked in rising order: 0 to 3 adds 4 husks; 4 to 6 discards a
		/// chosen breach spell and then adds 2; 7 to 10 deals 5 damage to Gravehold; 11 to 12 deals
		/// 3 damage to a chosen mage and removes one husk; 13 or more ends the game with a
		/// unique-nemesis loss. With 8 husks, Gravehold takes 5.
		/// </summary>
		public override IEnumerator PerformNemesisUniqueAction(int? numberForAction = default(int?))
		{
            if(HuskTrack.Count() <= 3)
            {
                IEnumerator addHusksCoroutine = AddHusks(4);
                GameController.ExhaustCoroutine(addHusksCoroutine);
                yield return GameController.StartCoroutine(addHusksCoroutine);
            }
            else if(HuskTrack.Count() <= 6)
            {
                // The filter limits the choice to player cards that are spells and whose owning
                // location is a breach.
                IEnumerator discardSpellCoroutine = GameController.SelectAndDiscardCards(this, (CardController cc) => cc.IsPlayerCard && cc.ToPlayerCard().IsSpell && cc.OwnerLocationController.IsBreach);
                GameController.ExhaustCoroutine(discardSpellCoroutine);
                yield return GameController.StartCoroutine(discardSpellCoroutine);

                IEnumerator addHusksCoroutine = AddHusks(2);
                GameController.ExhaustCoroutine(addHusksCoroutine);
                yield return GameController.StartCoroutine(addHusksCoroutine);
            }
            else if(HuskTrack.Count() <= 10)
            {
                IEnumerator damageGraveholdCoroutine = GameController.DealDamage(this, this, 5, GraveholdController);
                GameController.ExhaustCoroutine(damageGraveholdCoroutine);
                yield return GameController.StartCoroutine(damageGraveholdCoroutine);
            }
            else if(HuskTrack.Count() <= 12)
            {
                IEnumerable<MageController> viableMages = GameController.GetMageWithMostOrLeast(TurnTakerWithMostReason.CurrentLife, false);
                // viableMages is captured by the filter, so only the mages returned by the
                // current-life query can be picked.
                IEnumerator coroutine = GameController.SelectTargetAndDealDamage(this, this, 3, (DamageTargetController dt) => viableMages.Contains(dt), SelectTargetReason.PlayerToSufferDamage);
                GameController.ExhaustCoroutine(coroutine);
                yield return GameController.StartCoroutine(coroutine);

                // Runs after the damage and removes the last husk in the track.
                coroutine = this.RemoveHusk(this.HuskTrack.Last());
                GameController.ExhaustCoroutine(coroutine);
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameAction endGameAction = GameController.GameOver(this, EndingResult.LoseUniqueNemesis);
                IEnumerator enteGameCoroutine = GameController.DoAction(endGameAction);
                GameController.ExhaustCoroutine(enteGameCoroutine);
                yield return GameController.StartCoroutine(enteGameCoroutine);
            }
			yield break;
		}

		/// <summary>
		/// The add is cancelled first so the husk never joins the track; then 1 damage goes to
		/// Gravehold, once for each blocked add.
		/// </summary>
		private IEnumerator GraveholdDamageResponse(AddNemesisSpecificTargetAction at)
		{
			GameAction cancelAction = GameController.CancelAction(this, at);
			IEnumerator cancelCoroutine = GameController.DoAction(cancelAction);
			GameController.ExhaustCoroutine(cancelCoroutine);
			yield return GameController.StartCoroutine(cancelCoroutine);
			IEnumerator damageGraveholdCoroutine = GameController.DealDamage(this, this, 1, GraveholdController);
			GameController.ExhaustCoroutine(damageGraveholdCoroutine);
			yield return GameController.StartCoroutine(damageGraveholdCoroutine);
			yield break;
		}

		/// <summary>
		/// Lets the player either leave the hit on its single husk (DoNothing) or pay 1 mage damage
		/// to spread it. The label uses the previewed amount, capped at the husk count: a 5-damage
		/// spell with 3 husks reads "damage 3 husks", or "up to 3" if any husk has more than 1
		/// life.
		/// </summary>
		private IEnumerator SplitDamageResponse(DealDamageAction dd)
		{
			string prefix = "";
			if (this.NemesisSpecificTargets.Any((t) => t.Life > 1))
			{
                prefix = "up to ";
			}
			int originalDamageAmount = dd.Amount;
			CastSpellActivation castSpellActivation = dd.SourceCastSpellAction != null ? dd.SourceCastSpellAction.SourceCastSpellActivation : null;
			// A non-null preview replaces dd.Amount in the count shown on the label.
			int? previewAmount = this.GameController.GetDamageAmountPreview(dd.Amount, dd.SourceSpellController, null, castSpellActivation, true, false);
			if (previewAmount != null)
			{
				originalDamageAmount = previewAmount.Value;
			}
			int totalHuskDamage = Math.Min(originalDamageAmount, this.NemesisSpecificTargets.Count);
			string pluralText = totalHuskDamage == 1 ? "husk" : "husks";
			Effect dontSplitDamageEffect = new Effect(this.GameController, "Damage 1 husk", () => DoNothing(), null);
			Effect splitDamageEffect = new Effect(this.GameController, $"Suffer 1 damage to damage {prefix}{totalHuskDamage} {pluralText}", () => SplitDamageBetweenHusks(dd), null);
			IEnumerator selectEffectCoroutine = GameController.ActivateSelectEffect(this, new Effect[] { dontSplitDamageEffect, splitDamageEffect });
            GameController.ExhaustCoroutine(selectEffectCoroutine);
			yield return GameController.StartCoroutine(selectEffectCoroutine);
			yield break;
		}

		/// <summary>
		/// Yields once so the "Damage 1 husk" choice has a coroutine to run, leaving dd as it was.
		/// </summary>
		private IEnumerator DoNothing()
		{
			yield return null;
		}

		private IEnumerator SplitDamageBetweenHusks(DealDamageAction dd)
		{
			// The mage takes its 1 damage before SplitDamage spreads dd over targets on the husk
			// track, with MaxLife == 1 passed as the second condition.
			IEnumerator damageMageCoroutine = GameController.DealDamage(this, this, 1, this.MageController);
			GameController.ExhaustCoroutine(damageMageCoroutine);
			yield return GameController.StartCoroutine(damageMageCoroutine);

			damageMageCoroutine = GameController.SplitDamage(this, dd, (DamageTargetController dt) => this.HuskTrack.Contains(dt), (DamageTargetController dt) => dt.MaxLife == 1);
			GameController.ExhaustCoroutine(damageMageCoroutine);
			yield return GameController.StartCoroutine(damageMageCoroutine);
			yield break;
		}

		public override string NemesisUniqueActionString => "Swarms";

		/// <summary>
		/// Uses the same thresholds as PerformNemesisUniqueAction, so the level names the tier
		/// Swarms would run right now; 7 husks gives 3 and 13 gives 5. Change both together.
		/// </summary>
		public int SwarmLevel
		{
			get
			{
				if (HuskTrack.Count <= 3)
				{
					return 1;
				}
				else if (HuskTrack.Count <= 6)
				{
					return 2;
				}
				else if (HuskTrack.Count <= 10)
				{
					return 3;
				}
				else if (HuskTrack.Count <= 12)
				{
					return 4;
				}
				return 5;
			}
		}
	}
}
