/*
 * Resolves a nemesis power card's To Discard effect on behalf of a mage, then moves the power card
 * to its owner's discard. The activation is enabled only while the card has power remaining and
 * the mage can resolve that effect. DoActivation deactivates itself first, then runs the effect
 * action and the move action in that order. Each action's coroutine is fully completed before the
 * next one starts.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
	public class DiscardPowerCardActivation : Activation
	{
		#region Properties
		public NemesisCardController PowerCardWithEffect { get; private set; }
		
		public override string InstanceIdentifier
		{
			get
			{
				return "DiscardPowerCard-" + PowerCardWithEffect.IdentifierAndInstance + "-";
			}
		}
		#endregion
		
		#region Constructors

		public DiscardPowerCardActivation(GameController gameController, BaseController source, IEnumerable<MageController> decisionMakers,
			NemesisCardController powerCardWithEffect)
			: base(gameController, source, decisionMakers, false, false)
		{
			PowerCardWithEffect = powerCardWithEffect;
		}

		#endregion

		#region Methods

		protected override string GetWarningOutput()
		{
			if (MageController == null)
			{
				return string.Format("{0} is null", MageController);
			}

			return null;
		}

		public override IEnumerator DoActivation()
		{
			// Record journal entry
			RecordUseActivationJournalEntry(card: PowerCardWithEffect.Card);
			
			// Deactivate self
		    DeactivateSelf();
			
		    IEnumerator coroutine;
		    // The original source controller is passed as the cause, and the effect is resolved
		    // for MageController.
		    GameAction gameAction = GameController.ResolveEffect(SourceController, PowerCardWithEffect, EffectType.ToDiscard, MageController);
			coroutine = GameController.DoAction(gameAction);
			ExhaustCoroutine(coroutine);
			yield return StartCoroutine(coroutine);

			//Discard the power card
			gameAction = GameController.MoveCard(this, PowerCardWithEffect, FindLocationController(PowerCardWithEffect.Card.OwnerDiscard), MoveCardReason.DiscardPowerCard);
			coroutine = GameController.DoAction(gameAction);
			ExhaustCoroutine(coroutine);
			yield return StartCoroutine(coroutine);
		}

		protected override bool ShouldBeEnabledNow()
		{
			// A null card or a power count of zero or less disables the option. So does an effect
			// that MageController cannot resolve.
			return PowerCardWithEffect != null && PowerCardWithEffect.PowerCount > 0 && PowerCardWithEffect.CanResolveToDiscardEffect(MageController);
		}

		public override string ToString()
		{
			return string.Format("{0}: PowerCardWithEffect={1}", GetType().Name, PowerCardWithEffect);
		}

		public override string ToFriendlyString()
		{
			return "Resolve the To Discard effect of " + PowerCardWithEffect.Title + ".";
		}

		#endregion
	}
}
