/*
 * Triggers a prepped spell's While Prepped effect for a mage. It is enabled only while the spell
 * can resolve that effect for MageController. DoActivation records the use and runs the
 * ResolveEffect action to completion. It never calls DeactivateSelf, so it does not remove itself
 * after use.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
	public class WhilePreppedActivation : Activation
	{
		#region Properties
		public SpellPlayerCardController SpellWithEffect { get; private set; }
		
		public override string InstanceIdentifier
		{
			get
			{
				return "WhilePrepped-" + SpellWithEffect.IdentifierAndInstance + "-";
			}
		}
		#endregion
		
		#region Constructors

		public WhilePreppedActivation(GameController gameController, BaseController source, IEnumerable<MageController> decisionMakers,
			SpellPlayerCardController spellWithEffect)
			: base(gameController, source, decisionMakers, false, false)
		{
			SpellWithEffect = spellWithEffect;
		}

		#endregion

		#region Methods

		protected override bool ShouldBeEnabledNow()
		{
			// A null spell disables the activation rather than causing a failure in
			// CanResolveWhilePreppedEffect.
			return SpellWithEffect != null && SpellWithEffect.CanResolveWhilePreppedEffect(MageController);
		}
		
		protected override string GetWarningOutput()
		{
			if (SpellWithEffect == null)
			{
				return string.Format("{0} is null", SpellWithEffect);
			}

			return null;
		}

		public override IEnumerator DoActivation()
		{
			// Record journal entry
			RecordUseActivationJournalEntry(card: SpellWithEffect.Card);
			
			IEnumerator coroutine;
			// The source controller is passed as the cause, and the effect is resolved for
			// MageController rather than for the spell's owner.
			GameAction gameAction = GameController.ResolveEffect(SourceController, SpellWithEffect, EffectType.WhilePrepped, MageController);
			coroutine = GameController.DoAction(gameAction);
			ExhaustCoroutine(coroutine);
			yield return StartCoroutine(coroutine);
		}

		public override string ToString()
		{
			return "[" + GetType().Name + ": SpellWithEffect=" + SpellWithEffect.Identifier + "]";
		}

		public override string ToFriendlyString()
		{
			return "Activate the While Prepped effect of " + SpellWithEffect.Title;
		}

		#endregion
	}
}
