/*
 * Plays a card in several steps. It first moves the card into a play location with the PlayCard
 * reason and journals who played it. Then, if the action is still successful, it runs the card's
 * optional PrePlay step and its Play step. Nemesis attack cards are then moved to their owner's
 * discard. The card's in-play triggers are registered in the constructor, before the move. Without
 * an explicit destination, the card goes to the play area of the turn taker that owns its current
 * location.
 */
using System.Collections;
using System.Collections.Generic;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class PlayCardAction : GameAction
    {
        public CardController CardBeingPlayed { get; private set; }
        public LocationController PlayLocation { get; private set; }

        public override bool ShouldUseCoroutines => true;

        /// <summary>
        /// This is literally exactly the same action as MoveCardAction with MoveCardReason.PlayCard, boo. Let's use it when possible. 
        /// </summary>
        public PlayCardAction(GameController gameController, BaseController source, CardController cardController, LocationController toLocationController = null, int? index = null) : base(gameController, source)
        {
            if (cardController == null)
            {
                Log.Warning("PlayCardAction was passed a null cardController.");
            }
            CardBeingPlayed = cardController;
            PlayLocation = toLocationController;

            if (toLocationController == null)
            {
                // The default play area comes from the turn taker owning the card's current
                // location, not from the source of the action.
                PlayLocation = FindTurnTakerController(cardController.Card.OwnerLocation.OwnerTurnTaker).PlayArea;
            }

            // let's add the card's triggers now that we know we're going to play it, rather than in CardController constructor:
            CardBeingPlayed.AddInPlayCardTriggers();
        }

        public override IEnumerator DoActionUsingCoroutines()
        {
            GameAction action = GameController.MoveCard(this, CardBeingPlayed, PlayLocation, reason: MoveCardReason.PlayCard);
            // The move runs as its own nested action and is awaited, so the card is in the play
            // location before it is journaled and played.
            IEnumerator coroutine = GameController.DoAction(action, true, true);
            GameController.ExhaustCoroutine(coroutine);
            yield return GameController.StartCoroutine(coroutine);

            BaseController controllerThatPlayed = SourceController;
            // When a PlayCardActivation started this play, the journal credits that activation's
            // own source instead.
            if(SourceController is PlayCardActivation)
            {
                controllerThatPlayed = (SourceController as PlayCardActivation).SourceController;
            }
            Journal.RecordPlayCardJournalEntry(Game, CardBeingPlayed.OwnerTurnTakerController.TurnTaker, CardBeingPlayed.Card, controllerThatPlayed.BaseModel);

            // play it
            if(IsSuccessful)
            {
                // PrePlay runs only for cards that opt in through UsesPrePlay, and always before
                // Play.
                if(CardBeingPlayed.UsesPrePlay)
                {
                    coroutine = CardBeingPlayed.PrePlay();
                    GameController.ExhaustCoroutine(coroutine);
                    yield return GameController.StartCoroutine(coroutine);
                }

                coroutine = CardBeingPlayed.Play();
                GameController.ExhaustCoroutine(coroutine);
                yield return GameController.StartCoroutine(coroutine);

                // after attack, discard card, no matter where it is
                if (CardBeingPlayed.IsNemesisCard && CardBeingPlayed.ToNemesisCard().IsAttack)
                {
                    // Attack cards are sent to their owner's discard after Play wherever they
                    // ended up, using a separate move reason from the play itself.
                    GameAction discardPlayedCardAction = GameController.MoveCard(this, CardBeingPlayed, CardBeingPlayed.OwnerTurnTakerController.Discard, reason: MoveCardReason.DiscardPlayedAttackCard);
                    coroutine = GameController.DoAction(discardPlayedCardAction, true, true);
                    GameController.ExhaustCoroutine(coroutine);
                    yield return GameController.StartCoroutine(coroutine);
                }
            }
        }

        public override string ToString()
        {
            return "[" + this.GetType().Name + ": Card=" + CardBeingPlayed.Identifier + ", To=" + PlayLocation.Title + "]";
        }

        public override string ToFriendlyString(bool past)
        {
            string verbTense = past ? "played" : "plays";
            return CardBeingPlayed.OwnerTurnTakerController.Title + " " + verbTense + " " + CardBeingPlayed.Title + ".";
        }


    }
}
