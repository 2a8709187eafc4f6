/*
 * Gives a spell a while-prepped ability that, at most once per turn, moves one gem from its mage's
 * play area back to hand while the spell sits in a breach. CanResolveWhilePreppedEffect gates the
 * ability and WhilePreppedEffect performs the move. Both share a card property that holds the turn
 * index of the last use. The trigger added in AddTriggers clears that property whenever the card
 * itself is moved.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Handelabra.AeonsEnd.Engine.Model;
using System.Linq;

namespace Handelabra.AeonsEnd.Engine.Controller
{
	public class ArcaneNexusCardController : SpellPlayerCardController
	{
		public ArcaneNexusCardController(GameController gameController, PlayerCard playerCard)
			: base(gameController, playerCard)
		{

		}

		/// <summary>
		/// Property key that stores the TurnIndex of the turn in which the effect last moved a gem.
		/// Comparing it with the current TurnIndex limits the effect to once per turn.
		/// </summary>
		private const string WhilePreppedHasBeenUsedThisTurn = "WhilePreppedHasBeenUsedThisTurn";

		public override bool HasActiveWhilePreppedEffect { get { return true; } } 

		public override bool CanResolveWhilePreppedEffect(MageController mageController)
		{
			return
			// Breach
			this.OwnerLocationController.IsBreach &&
			// has not been used this turn
			GetPropertyInt(ArcaneNexusCardController.WhilePreppedHasBeenUsedThisTurn) != this.GameController.TurnIndex
			// mage has gems in play
			&& this.MageController.PlayArea.PlayerCardControllers.Any((PlayerCardController pcc) => pcc.IsGem);
		}

        public override void AddTriggers()
        {
            base.AddTriggers();

            // Whenever this card is moved, the stored turn is cleared, so the equality check in
            // CanResolveWhilePreppedEffect no longer matches the current turn.
            this.AddTrigger((MoveCardAction mc) => mc.CardBeingMoved == this, this.ResetWhilePreppedResponse, TriggerTiming.After);
        }
        public IEnumerator ResetWhilePreppedResponse(MoveCardAction mc)
        {
            //Reset While Primed when it is moved
            SetPropertyInt(ArcaneNexusCardController.WhilePreppedHasBeenUsedThisTurn, null);
            yield return null;
        }

        public override IEnumerator WhilePreppedEffect()
		{
			var options = this.MageController.PlayArea.PlayerCardControllers.Where((PlayerCardController pcc) => pcc.IsGem);
			if (options.Any())
			{
				CardController selectedCardController = null;

				// if they're all the same gem, select the first one
				if (options.Select((PlayerCardController g) => g.Identifier).Distinct().Count() == 1)
				{
					selectedCardController = options.First();
				}
				else
				{
					List<SelectCardActivation> storedResults = new List<SelectCardActivation>();
					IEnumerator coroutine = this.GameController.ActivateSelectCard(this, storedResults, options, SelectCardReason.MoveCardToHand);
					this.GameController.ExhaustCoroutine(coroutine);
					yield return this.GameController.StartCoroutine(coroutine);

					// select the appropriate card
					selectedCardController = GetSelectedCard(storedResults);
				}

				// if we selected a valid gem
				if (selectedCardController != null)
				{
					GameAction action = this.GameController.MoveCard(this, selectedCardController, this.MageController.Hand, MoveCardReason.MoveCardToHand);

					IEnumerator coroutine2 = this.GameController.DoAction(action);
					this.GameController.ExhaustCoroutine(coroutine2);
					yield return this.GameController.StartCoroutine(coroutine2);

					SetPropertyInt(ArcaneNexusCardController.WhilePreppedHasBeenUsedThisTurn, this.GameController.TurnIndex);
				}
			}
		}
	}
}
