/*
 * Lets a mage discard a given player card, optionally, and records whether the discard actually
 * happened. DoActivation runs its body only once per instance, guarded by HasAlreadyProceeded. It
 * deactivates itself before asking GameController to discard the card, then inspects the
 * DiscardCardAction results that were collected.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
	public class DiscardPlayerCardActivation : Activation
	{
		#region Properties

		public CardController PlayerCardToDiscard { get; private set; }

		public bool WasCardDiscarded { get; private set; }

		public override string InstanceIdentifier
		{
			get
			{
				return "DiscardPlayerCard-" + PlayerCardToDiscard.IdentifierAndInstance + "-";
			}
		}

        public bool HasAlreadyProceeded { get; private set; }
        #endregion

		#region Constructors

		public DiscardPlayerCardActivation(GameController gameController, BaseController source, IEnumerable<MageController> decisionMakers,
			CardController cardToDiscard, bool isOptional = true)
			: base(gameController, source, decisionMakers, false, false, isOptional)
		{
			PlayerCardToDiscard = cardToDiscard;
			WasCardDiscarded = false;
		}

		#endregion

		#region Methods

		protected override string GetWarningOutput()
		{
			if (PlayerCardToDiscard == null)
			{
				return string.Format("{0} is null", PlayerCardToDiscard);
			}

			return null;
		}

		public override IEnumerator DoActivation()
		{
		    // Any repeat call yields nothing and leaves WasCardDiscarded as it was.
		    if (!HasAlreadyProceeded)
		    {
		        // Set before the first yield, so a call that arrives while the discard is still
		        // resolving also skips the body.
		        HasAlreadyProceeded = true;
		        // Record journal entry
		        RecordUseActivationJournalEntry(card: PlayerCardToDiscard.Card);

		        // Deactivate self
		        DeactivateSelf();

		        // Discard the card
		        IEnumerator coroutine;
		        var storedResults = new List<DiscardCardAction>();
		        // IsOptional is passed on, so the mage may still decline the discard itself.
		        // storedResults collects the actions that were produced.
		        coroutine = GameController.DiscardCard(this, PlayerCardToDiscard, storedResults, IsOptional);
		        ExhaustCoroutine(coroutine);
		        yield return StartCoroutine(coroutine);
		        // WasCardDiscarded becomes true only if the stored actions show that a player card
		        // was actually discarded.
		        if (DidDiscardPlayerCards(storedResults))
		        {
		            WasCardDiscarded = true;
		        }

		    }
		}

		public override string ToString()
		{
			return GetType().Name + ": PlayerCardToDiscard=" + PlayerCardToDiscard.Identifier + "]";
		}

		public override string ToFriendlyString()
		{
			return "Discard " + PlayerCardToDiscard.Title + ".";
		}

		#endregion
	}
}
