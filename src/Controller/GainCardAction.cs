/*
 * Gives a mage the top card of a supply pile. The card is fixed when the action is built. When the
 * action runs, a missing destination defaults to the first location the card offers. A spell going
 * to a breach is prepped there, and any other card is moved with the gain reason. The gain is
 * journaled, and after the action the card's on-gain response runs if the card asks for one. If
 * the pile's top card is not a player card, the action and its after-action step do nothing.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class GainCardAction : GameAction
    {
        public LocationController SupplyPile { get; private set; }
        public MageController MageGainingCard { get; protected set; }
        public LocationController Destination { get; private set; }
        public PlayerCardController CardToGain { get; private set; }

        public override bool ShouldUseCoroutines { get { return true; } }

        public override bool UsesAfterAction { get { return true; } }
		
		public GainCardAction( GameController gameController, BaseController source, LocationController supplyPile, MageController mageGainingCard, LocationController destination ) : base( gameController, source )
		{
            this.SupplyPile = supplyPile;
            // Null when TopCard is not a PlayerCardController, and DoActionUsingCoroutines and
            // AfterAction both check for that.
            this.CardToGain = supplyPile.TopCard as PlayerCardController;
            this.MageGainingCard = mageGainingCard;
            this.Destination = destination;
		}

		public override IEnumerator DoActionUsingCoroutines()
		{
            if(CardToGain != null)
            {
                if(Destination == null)
                {
                    // The first destination the card reports is used, and it is stored on the
                    // action so ToString shows it.
                    IEnumerable<LocationController> destinations = CardToGain.GetGainCardDestinations(MageGainingCard);
                    Destination = destinations.FirstOrDefault();
                }
                // if the card is a spell and we are gaining to a breach, prep it
                if(CardToGain.IsSpell && Destination.IsBreach)
                {
                    // The prepping mage is the source itself when the source is a mage, otherwise
                    // this action's MageController, which is not necessarily MageGainingCard.
                    MageController mage = null;
                    if(SourceController is MageController)
                    {
                        mage = SourceController as MageController;
                    }
                    else
                    {
                        mage = MageController;
                    }
                    // Both the prep and the move credit SourceController rather than this action.
                    GameAction ga = GameController.PrepSpell(SourceController, mage, CardToGain.ToSpell(), Destination.ToBreach());
                    IEnumerator doActionRoutine = GameController.DoAction(ga);
                    GameController.ExhaustCoroutine(doActionRoutine);
                    yield return GameController.StartCoroutine(doActionRoutine);
                }
                else
                {
                    // Cards that are not spells, or that go somewhere other than a breach, take a
                    // plain move with the gain reason.
                    GameAction ga = GameController.MoveCard(SourceController, CardToGain, Destination, reason: MoveCardReason.GainCard);
                    IEnumerator doActionRoutine = GameController.DoAction(ga);
                    GameController.ExhaustCoroutine(doActionRoutine);
                    yield return GameController.StartCoroutine(doActionRoutine);
                }

                // record the gained card in the journal
                GameController.Journal.RecordGainCardJournalEntry(Game, this.MageGainingCard.Mage, this.CardToGain.PlayerCard);
            }
        }

        public override IEnumerator AfterAction()
        {
            // if the gained card has an OnGain response, call it
            if (CardToGain != null && CardToGain.CallOnGainResponse)
            {
                // The response receives this action, so it can read CardToGain, Destination and
                // MageGainingCard.
                IEnumerator onGainResponseRoutine = CardToGain.OnGainResponse(this);
                GameController.ExhaustCoroutine(onGainResponseRoutine);
                yield return GameController.StartCoroutine(onGainResponseRoutine);
            }
        }

        public override string ToString()
        {
            return $"[{this.GetType().Name}: Card={this.CardToGain?.Identifier}, Mage={this.MageGainingCard.Identifier}, Destination={this.Destination}]";
        }
        public override string ToFriendlyString(bool past)
        {
            string gainsString = past ? "gained" : "gains";
            string cardString = (CardToGain != null) ? (CardToGain.Title + " ") : "";
            // Example in past tense: "<mage> gained <card> from <pile>." With no card, the card
            // part is left out.
            return $"{this.MageGainingCard.Title} {gainsString} {cardString}from {this.SupplyPile.Title}.";
        }
    }
}
