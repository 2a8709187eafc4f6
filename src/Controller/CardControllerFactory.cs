/*
 * Builds a controller object for each card. Turn-order cards get a TurnOrderCardController
 * directly. Every other card first tries a class found by reflection from its identifier. If none
 * is found, it falls back to a generic controller chosen by card kind: gem, spell, other player
 * card, nemesis card, or plain card. CreateInstances runs each card through CreateInstance eagerly
 * and keeps the input order. When the reflected class exists for a player card, it is kept even if
 * it is of the wrong kind, and only a warning is logged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class CardControllerFactory
    {
        /// <summary>
        /// The result holds one controller per input card, in the same order, because the list is
        /// filled right away rather than yielded lazily.
        /// </summary>
        public static IEnumerable<CardController> CreateInstances(GameController gameController, IEnumerable<Card> cards)
        {
            List<CardController> cardControllers = new List<CardController>();
            foreach (Card card in cards)
            {
                cardControllers.Add(CardControllerFactory.CreateInstance(gameController, card));
            }
            return cardControllers;
        }

        public static CardController CreateInstance(GameController gameController, Card card)
        {
            CardController cardController = null;
            if (!card.IsTurnOrderCard)
            {
                string cardIdentifier = card.Identifier;
                // For example, identifier "Foo" becomes
                // "Handelabra.AeonsEnd.Engine.Controller.FooCardController". Type.GetType with no
                // assembly name only searches the calling assembly and mscorlib, and returns null
                // when nothing matches.
                string cardControllerTypeName = string.Format("Handelabra.AeonsEnd.Engine.Controller.{0}CardController", cardIdentifier);

                try
                {
                    Type type = Type.GetType(cardControllerTypeName);
                    if (type != null)
                    {
                        // The class needs a constructor that accepts (GameController, Card). If it
                        // has none, or the constructor throws, the catch below logs the message
                        // and cardController stays null, so the fallback still runs.
                        var cardControllerObject = Activator.CreateInstance(type, gameController, card);
                        // An object that is not a CardController is dropped, which also sends the
                        // card to the fallback.
                        if (cardControllerObject != null && cardControllerObject is CardController)
                        {
                            cardController = (CardController)cardControllerObject;
                        }
                    }
                }
                catch (Exception e)
                {
                    Log.Error(e.Message);
                }

                // Gem is tested before spell, so a card flagged as both gets a
                // GemPlayerCardController.
                if (cardController == null)
                {
                    if (card.IsPlayerCard)
                    {
                        PlayerCard playerCard = card.ToPlayerCard();
                        if (playerCard.IsGem)
                        {
                            cardController = new GemPlayerCardController(gameController, card as PlayerCard);
                        }
                        else if (playerCard.IsSpell)
                        {
                            cardController = new SpellPlayerCardController(gameController, card as PlayerCard);
                        }
                        else
                        {
                            cardController = new PlayerCardController(gameController, card as PlayerCard);
                        }
                    }
                    else if (card.IsNemesisCard)
                    {
                        cardController = new NemesisCardController(gameController, card as NemesisCard);
                    }
                    else
                    {
                        cardController = new CardController(gameController, card);
                    }
                }
                else if (card.IsPlayerCard)
                {

                    PlayerCard playercard = card.ToPlayerCard();
                    if (playercard.IsGem && !(cardController is GemPlayerCardController))
                    {
                        Log.Warning(playercard.Identifier + " should be a GemPlayerCardController, but it is not.");
                    }
                    else if (playercard.IsSpell && !(cardController is SpellPlayerCardController))
                    {
                        Log.Warning(playercard.Identifier + " should be a SpellPlayerCardController, but it is not.");
                    }
                }
            }
            else
            {
                // Turn-order cards skip the name lookup and the kind checks completely.
                cardController = new TurnOrderCardController(gameController, card as TurnOrderCard);
            }

            return cardController;
        }
    }
}
