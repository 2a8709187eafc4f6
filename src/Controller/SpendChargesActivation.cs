/*
 * Removes a fixed number of charges from a mage in one step. DoActivation records the amount,
 * deactivates itself, and then adjusts the mage's charges by the negated count through
 * GameController. Afterwards it sets DidSpendAnyCharges when the requested count was positive.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
	public class SpendChargesActivation : Activation
	{
		#region Properties
		public MageController MageToCharge { get; private set; }
		public int NumberOfCharges { get; private set; }
		public bool DidSpendAnyCharges { get; private set; }
		
		public override string InstanceIdentifier
		{
			get
			{
				return "SpendCharge-" + MageToCharge.Identifier + "-";
			}
		}
		#endregion
		
		#region Constructors

		public SpendChargesActivation(GameController gameController, BaseController source, IEnumerable<MageController> decisionMakers,
			MageController mageToCharge, int numberOfCharges)
			: base(gameController, source, decisionMakers, false, false)
		{
			MageToCharge = mageToCharge;
			NumberOfCharges = numberOfCharges;
		}

		#endregion

		#region Methods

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
			RecordUseActivationJournalEntry(MageToCharge.Mage, amount: NumberOfCharges);
			
			// Deactivate self
		    DeactivateSelf();

			// Spend charges
			IEnumerator coroutine;
			// The count is negated, so 3 becomes an adjustment of -3. A count of zero still runs
			// an adjustment of 0.
			GameAction chargeAction = GameController.AdjustCharges(this, MageToCharge, -NumberOfCharges);
			coroutine = GameController.DoAction(chargeAction);
			ExhaustCoroutine(coroutine);
			yield return StartCoroutine(coroutine);

			// Based on the requested count, not on how many charges the mage actually lost.
			if (NumberOfCharges > 0)
			{
				DidSpendAnyCharges = true;
			}
        }

		public override string ToString()
		{
			return string.Format("{0}: MageToCharge={1}, NumberOfCharges={2}]", GetType().Name, MageToCharge.Identifier, NumberOfCharges);
		}

		public override string ToFriendlyString()
		{
			// Singular only for exactly 1, giving "1 charge" but "0 charges" and "2 charges".
			string charge = NumberOfCharges == 1 ? "charge" : "charges";
			return string.Format("{0} spends {1} {2}.", MageToCharge.Title, NumberOfCharges,  charge);
		}

		#endregion
	}
}
