/*
 * Lash's ability has the player pick a player turn order card from the turn order discard,
 * shuffles it back into the turn order deck and deals 1 damage to the mage that card belongs to.
 * Nemesis and wild cards are filtered out first, so when only those are in the discard, nothing
 * happens.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
	public class LashMageController : MageController
	{
		public LashMageController(GameController gameController, Mage mage) : base(gameController, mage)
		{
		}

		public override IEnumerator UseAbility()
		{
			var mageCardsInDiscard = TurnOrderDiscard.TurnOrderCardControllers.Where(tcc => tcc.TurnOrder != TurnOrder.Nemesis && tcc.TurnOrder != TurnOrder.Wild);
			if (mageCardsInDiscard.Any())
			{
				List<SelectCardActivation> storedResults = new List<SelectCardActivation>();
				IEnumerator coroutine = GameController.ActivateSelectCard(this, storedResults, mageCardsInDiscard, SelectCardReason.ShuffleIntoDeck);
				
                GameController.ExhaustCoroutine(coroutine);
				yield return GameController.StartCoroutine(coroutine);

				// Reads the choice that ActivateSelectCard stored in storedResults; when the
				// result is null, no card moves and no one takes damage.
				CardController selectedCard = GetSelectedCard(storedResults);
				if (selectedCard != null)
				{
					var moveCardAction = GameController.MoveCard(this, selectedCard, this.TurnOrderDeck, MoveCardReason.ShuffleCardsIntoLocation);
                    coroutine = GameController.DoAction(moveCardAction);
					
                    GameController.ExhaustCoroutine(coroutine);
					yield return GameController.StartCoroutine(coroutine);
						
					// The card is first moved into the deck and then the whole deck is shuffled,
					// so the returned card ends up at a random position.
					var shuffleCardsAction = GameController.ShuffleCards(this, this.TurnOrderDeck);
                    coroutine = GameController.DoAction(shuffleCardsAction);
					
                    GameController.ExhaustCoroutine(coroutine);
					yield return GameController.StartCoroutine(coroutine);

					MageController target = null;
					// Maps MageOne to MageFour onto positions 0 to 3 of
					// GameController.MageControllers, so a MageTwo card damages the second
					// controller. Any other order only logs a warning, and no damage is dealt.
					switch (selectedCard.ToTurnOrderCard().TurnOrder)
					{
						case TurnOrder.MageOne:
							target = GameController.MageControllers.First();
							break;
						case TurnOrder.MageTwo:
							target = GameController.MageControllers.ElementAt(1);
							break;
						case TurnOrder.MageThree:
							target = GameController.MageControllers.ElementAt(2);
							break;
						case TurnOrder.MageFour:
							target = GameController.MageControllers.ElementAt(3);
							break;
						default:
							Log.Warning("Lash's Ability requires choosing a player's turn order card");
							break;
					}

					if (target != null)
                    {
                        coroutine = GameController.DealDamage(this, this, 1, target);
						
                        GameController.ExhaustCoroutine(coroutine);
						yield return GameController.StartCoroutine(coroutine);
					}
				}
			}

			yield break;
		}
	}
}
