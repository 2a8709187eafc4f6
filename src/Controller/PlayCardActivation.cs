/*
 * Plays a player card up to NumberOfTimesToPlayCard times in a row and runs an optional response
 * after each play. While playing, it disables every activation in its group, or only itself when
 * it has no group. It stops early once the card is no longer in play. It keeps the PlayCardActions
 * it produced, and at the end it deactivates the same set of activations it disabled.
 */
using Handelabra.AeonsEnd.Engine.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class PlayCardActivation : Activation
    {
        #region Properties
        public PlayerCardController PlayerCardToPlay { get; private set; }
        public int NumberOfTimesToPlayCard { get; private set; }
        public IEnumerable<PlayCardAction> PlayCardActions { get; protected set; }

        public override string InstanceIdentifier
        {
            get
            {
                // Includes the play count, so activations for the same card instance with
                // different counts get different identifiers.
                return string.Format("PlayCard-{0}-{1}-", PlayerCardToPlay.IdentifierAndInstance, NumberOfTimesToPlayCard);
            }
        }

        //Used by Dark Joss to know as plays are made
        public Func<CardController, IEnumerator> CardPlayResponse { get; private set; }
        #endregion

        #region Constructors
        public PlayCardActivation(GameController gameController, BaseController source, IEnumerable<MageController> decisionMakers,
            PlayerCardController playerCardController, int numberOfTimesToPlayCard, bool isOptional = true, 
            Func<CardController, IEnumerator> cardPlayResponse = null)
            : base(gameController, source, decisionMakers, false, false, isOptional)
        {
            PlayerCardToPlay = playerCardController;
            NumberOfTimesToPlayCard = numberOfTimesToPlayCard;
            CardPlayResponse = cardPlayResponse;
        }

        #endregion

        #region Methods

        protected override string GetWarningOutput()
        {
            if (PlayerCardToPlay == null)
            {
                return string.Format("{0} is null", PlayerCardToPlay);
            }

            return null;
        }

        public override IEnumerator DoActivation()
        {
            // Record journal entry
            RecordUseActivationJournalEntry(card: PlayerCardToPlay.Card);

            // Defaults to this activation alone. A group replaces it with all of its members, so
            // the alternatives cannot be chosen while the plays are running.
            var activations = new List<Activation> { this };

            if (this.ActivationGroup != null)
            {
                activations = this.ActivationGroup.Activations.ToList();
            }

            // Disable the activations in this group.
            this.GameController.DisableActivations(this, activations, false);

            // Collected across all plays and exposed as PlayCardActions only after the loop ends,
            // so that property stays unset while plays are under way.
            var storedResults = new List<PlayCardAction>();
            IEnumerator coroutine = null;

            // Play the card the maximum number of times.
            for (var i = 0; i < this.NumberOfTimesToPlayCard; i++)
            {
                var gameAction = this.GameController.PlayCard(this, this.PlayerCardToPlay);
                // Only actions that are PlayCardAction are recorded; any other action still runs.
                if (gameAction is PlayCardAction) storedResults.Add(gameAction as PlayCardAction);
                coroutine = this.GameController.DoAction(gameAction, true);
                this.ExhaustCoroutine(coroutine);
                yield return this.StartCoroutine(coroutine);

                //A response mostly used by Dark Joss.
                if (CardPlayResponse != null)
                {
                    coroutine = CardPlayResponse(PlayerCardToPlay);
                    this.ExhaustCoroutine(coroutine);
                    yield return this.StartCoroutine(coroutine);
                }

                // Stop playing it if we're out of cards and can play no more.
                if (PlayerCardToPlay.IsInPlay == false)
                {
                    break;
                }
            }

            // Store the play card actions.
            this.PlayCardActions = storedResults;

            // Deactivate the activations in this group.
            this.GameController.Deactivate(this, activations);
        }

        public override string ToFriendlyString()
        {
            // Only a count of exactly 2 gets extra wording; any other count shows just the title.
            string times = NumberOfTimesToPlayCard == 2 ? " twice" : "";
            return "Play " + PlayerCardToPlay.Title + times;
        }

        public override string ToString()
        {
            return string.Format("[{0}: InstanceIdentifier={1}, PlayerCardToPlay={2} NumberOfTimesToPlayCard={3}]",
                this.GetType().Name, this.InstanceIdentifier, this.PlayerCardToPlay, this.NumberOfTimesToPlayCard
            );
        }
        #endregion
    }
}
