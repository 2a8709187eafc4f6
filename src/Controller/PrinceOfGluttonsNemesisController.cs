using System;
using System.Collections;
using System.Collections.Generic;
using Handelabra.AeonsEnd.Engine.Model;
using System.Linq;
using Handelabra.AeonsEnd.Engine.Controller;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    /// <summary>
    /// 
    /// </summary>
    public class PrinceOfGluttonsNemesisController : NemesisController
    {
        #region CONSTRUCTOR

        /// <summary>
        /// 
        /// </summary>
        /// <param name="gameController"></param>
        /// <param name="nemesis"></param>
        public PrinceOfGluttonsNemesisController(GameController gameController, Nemesis nemesis)
            : base(gameController, nemesis)
        {
            AddToAskList(AskType.AddSupplyPile);

            // Have to set the Devoured Pile to be in the face up position, since we're handling location face-downs through actions.
            DevouredPile.Location.SetOverrideShowCardsFaceUp(true);
        }

        #endregion CONSTRUCTOR

        #region OVERRIDES

        /// <summary>
        /// Returns the nemesis specific deck, which is our Devoured Pile.
        /// </summary>
        public LocationController DevouredPile
        {
            get
            {
                return this.NemesisSpecificDeck;
            }
        }

        public override bool? AskIfAddsSupplyPile()
        {
            // Returning true makes the engine ask this controller for extra supply piles, which is
            // how the Devoured Pile joins the market and how its cards stay buyable.
            return true;
        }

        public override IEnumerable<LocationController> GetAdditionalSupplyPiles()
        {
            // The Devoured Pile is the only additional pile, so the end-of-game check in
            // AddTriggers also counts it: the game only ends once this pile is empty too.
            return this.DevouredPile.ToEnumerable();
        }

        /// <summary>
        /// At the start we need to devour gem piles.
        /// </summary>
        /// <returns></returns>
        public override IEnumerator SetupGame()
        {
            // Find all of the gem piles.
            var gemPiles = this.GameController.GetSupplyPiles(l => l.TopCard != null && l.TopCard.IsPlayerCard && l.TopCard.ToPlayerCard().IsGem);

            // Devour the gem piles, grouped by their cost.
            var sortedGemCosts = gemPiles.Select(l => l.TopCard.ToPlayerCard().Cost).Distinct().Reverse();
            // Each distinct gem cost is handled as one selection, so a tie in cost is resolved by
            // choice while the overall order still follows the reversed sequence of costs.
            foreach (int cost in sortedGemCosts)
            {
                List<CardController> gemsOfThisCost = gemPiles.Where(l => l.TopCard.ToPlayerCard().Cost == cost).Select(l => l.TopCard).ToList();
                // The selection count equals the number of piles at this cost, so every gem pile
                // of that cost is devoured, one top card each, and none are skipped.
                IEnumerator selectGems = this.GameController.SelectCardsAndDoAction(this, gemsOfThisCost, 
                    (CardController gem) =>
                    {
                        GameAction action = this.GameController.MoveCard(this, gem, this.DevouredPile, MoveCardReason.NemesisUnique);
                        return this.GameController.DoAction(action);
                    },
                    SelectCardReason.NemesisUnique, null, gemsOfThisCost.Count());
                this.GameController.ExhaustCoroutine(selectGems);
                yield return this.GameController.StartCoroutine(selectGems);
            }

            // If we are playing the 6 or 6c levels, we must then devour 9 more cards.
            if (IncreasedDifficulty)
            {
                // Each of the nine picks re-reads the supply piles, so piles emptied by earlier
                // picks drop out and newly exposed top cards become choosable.
                for (int i = 0; i < 9; i++)
                {
                    var nonEmptyPiles = this.GameController.GetSupplyPiles(l => l != this.DevouredPile && l.TopCard != null && l.TopCard.IsPlayerCard);
                    IEnumerator selectCard = this.GameController.SelectCardsAndDoAction(this, nonEmptyPiles.Select(l => l.TopCard).ToList(),
                        (CardController card) =>
                        {
                            GameAction action = this.GameController.MoveCard(this, card, this.DevouredPile, MoveCardReason.NemesisUnique);
                            return this.GameController.DoAction(action);
                        },
                        SelectCardReason.NemesisUnique, null, 1);
                    this.GameController.ExhaustCoroutine(selectCard);
                    yield return this.GameController.StartCoroutine(selectCard);
                }
            }
        }

        /// <summary>
        /// Nemesis loss condition for all of the supply piles being empty.
        /// </summary>
        public override void AddTriggers()
        {
            // This is checked after every move out of a supply pile; the mages lose only when
            // every supply pile, the Devoured Pile included, holds zero cards.
            AddTrigger<MoveCardAction>(mc => mc.FromLocationController.IsSupplyPile && this.GameController.GetSupplyPiles().All(sl => sl.NumberOfCards == 0),
                                       mc => this.GameController.DoAction(this.GameController.GameOver(this, EndingResult.LoseUniqueNemesis)), TriggerTiming.After, 
                                       TriggerPriority.Standard);
        }

        public override IEnumerator Unleash()
        {
            // With fewer than 3 mages in play, devour 3 cards instead of 2.
            int numberToDevour = 2;
            if (GameController.NumberOfMages < 3)
            {
                numberToDevour = 3;
            }

            // Select the least expensive pile.
            IEnumerable<LocationController> leastExpensiveSupplies = GameController.GetMostOrLeastExpensiveSupplyPiles(l => l != this.DevouredPile, false, 1);
            if (leastExpensiveSupplies != null)
			{
                LocationController chosenLocationToDevour;
                // If there are more than one supply pile, we select one of them.
                if (leastExpensiveSupplies.Count() > 1)
                {
                    // A pile with no top card yields a null here; the chosen card is matched back
                    // to its pile by that top card.
                    IEnumerable<CardController> chosenCards = leastExpensiveSupplies.Select(l => l.TopCard);
                    var storedResults = new List<SelectCardActivation>();
                    // The limit passed is the devour count, but only one selected card is read
                    // back, so exactly one pile is devoured.
                    IEnumerator selectSupply = this.GameController.ActivateSelectCard(this, storedResults, chosenCards, SelectCardReason.NemesisUnique, null, false, numberToDevour);
                    GameController.ExhaustCoroutine(selectSupply);
                    yield return GameController.StartCoroutine(selectSupply);
                    CardController selectedCard = GetSelectedCard(storedResults);
                    chosenLocationToDevour = leastExpensiveSupplies.Where(l => l.TopCard == selectedCard).First();
				}
				else
				{
                    // Standard condition, there is exactly one pile to devour, so devour that one.
                    chosenLocationToDevour = leastExpensiveSupplies.FirstOrDefault();
				}

                // FirstOrDefault gives null for an empty result, so nothing is devoured and no
                // damage is dealt.
                if (chosenLocationToDevour != null)
				{
                    IEnumerator devourRoutine = PrinceOfGluttonsDevour(numberToDevour, chosenLocationToDevour);
                    GameController.ExhaustCoroutine(devourRoutine);
                    yield return GameController.StartCoroutine(devourRoutine);
                }
			}
		}

        /// <summary>
        /// Each missing card costs Gravehold 2 damage, so devouring 3 from a pile of 1 moves one
        /// card and deals 4 damage.
        /// </summary>
        public IEnumerator PrinceOfGluttonsDevour(int numberOfCardsToDevour, LocationController locationToDevour)
		{
            // This guard keeps cards from being moved from the Devoured Pile onto itself; in that
            // case neither a move nor damage happens.
            if (locationToDevour != this.DevouredPile)
			{
				for (int i = 0; i < numberOfCardsToDevour; i++)
				{
					CardController cardToDevour = locationToDevour.TopCard;
					// The top card of the location can be null.
					if (cardToDevour != null)
					{
						GameAction action = GameController.MoveCard(this, cardToDevour, this.DevouredPile, MoveCardReason.NemesisUnique);
						IEnumerator doDevour = GameController.DoAction(action);
						GameController.ExhaustCoroutine(doDevour);
						yield return GameController.StartCoroutine(doDevour);
					}
					else
					{
						// If there are no cards left in the pile, Gravehold suffers 2 damage instead.
						IEnumerator doDamage = GameController.DealDamage(this, this, 2, GraveholdController);
						GameController.ExhaustCoroutine(doDamage);
						yield return GameController.StartCoroutine(doDamage);
					}
				}
			}
            else
			{
                // The Devoured Pile itself is never devoured.
                Log.Warning("Cards from the Devoured Pile cannot be Devoured.");
			}
		}
        #endregion OVERRIDES
    }
}
