/*
 * Gives a mage one charge, optionally paid for with 2 aether. It is enabled only while the mage
 * holds fewer charges than the ability requires. When aether is required, the mage must also hold
 * at least 2 in unrestricted plus charge-only aether. DoActivation spends the aether first, then
 * adds the charge, then clears HasViewGivenInfo. It never calls DeactivateSelf.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
	public class GainChargeActivation : Activation
	{
		#region Properties

		public MageController MageToCharge { get; private set; }
		public bool RequireAether { get; private set; }

		public override string InstanceIdentifier
		{
			get
			{
				// The source identifier tells apart charge activations for the same mage that come
				// from different sources. A null source makes the suffix empty.
				return "GainCharge-" + MageToCharge.Identifier + "-" + SourceController?.Identifier;
			}
		}

		#endregion

		#region Constructors

		public GainChargeActivation(GameController gameController, BaseController source, IEnumerable<MageController> decisionMakers, MageController mageToCharge, bool requireAether) : base(gameController, source, decisionMakers, false, false)
		{
			MageToCharge = mageToCharge;
			RequireAether = requireAether;
		}

		#endregion

		#region Methods

		protected override bool ShouldBeEnabledNow()
		{
			//Need to have less than the max number of charges.
			bool shouldBeEnabled = MageToCharge.Charges < GameController.MageController.AbilityRequiredCharges;

			//Optionally, require 2 aether to charge.
			if (RequireAether)
			{
				// For example, 1 unrestricted plus 1 charge aether is enough, but 1 unrestricted
				// alone is not.
				shouldBeEnabled &= (MageToCharge.AetherUnrestricted + MageToCharge.AetherForCharges) >= 2;
			}

			return shouldBeEnabled;
        }

		protected override string GetWarningOutput()
		{
			if (MageToCharge == null)
			{
				return string.Format("{0} is null", MageToCharge);
			}

			return null;
		}

		public override IEnumerator DoActivation()
		{
			// Record journal entry
			RecordUseActivationJournalEntry(MageToCharge.Mage);

			IEnumerator coroutine = null;
			GameAction gameAction;

			//If specified, require the mage to spend 2 aether to charge.
			if (RequireAether)
			{
				// Charge is the only aether type passed; SpendAether decides how the 2 are taken.
				gameAction = GameController.SpendAether(this, MageToCharge, 2, new[] {AetherType.Charge});
				coroutine = GameController.DoAction(gameAction);
				ExhaustCoroutine(coroutine);
				yield return StartCoroutine(coroutine);
			}

			//Gain a charge.
			gameAction = GameController.AdjustCharges(this, MageToCharge, 1);
			coroutine = GameController.DoAction(gameAction);
			ExhaustCoroutine(coroutine);
			yield return StartCoroutine(coroutine);

			// Cleared after the charge is added, so info from this use does not carry over to a
			// later one.
			HasViewGivenInfo = false;
		}

		public override string ToString()
		{
			return GetType().Name + ": MageToCharge=" + MageToCharge.Identifier + "]";
		}

		public override string ToFriendlyString()
		{
			return MageToCharge.Title + " gains 1 charge.";
		}

		#endregion
	}
}
