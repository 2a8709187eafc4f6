/*
 * Lowers a player card's durability and destroys the card when durability reaches zero or below.
 * The new value is computed in the constructor from the durability at that time. DoAction then
 * writes it and, if needed, runs a destroy action through the GameController coroutine machinery,
 * which is why ShouldUseCoroutines is true.
 */
using System.Collections.Generic;
using System.Collections;
using System;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class ReduceDurabilityAction : GameAction
    {
        public PlayerCardController CardToReduce { get; protected set; }

        public int ReductionAmount { get; protected set; }

        /// <summary>
        /// Example: durability 3 reduced by 2 gives 1. Reduced by 3 or more, it gives 0 or below,
        /// and the card is destroyed.
        /// </summary>
        public int NewDurabilityValue { get; protected set; }

        // We must use coroutines because it might result in card being destroyed.
        public override bool ShouldUseCoroutines { get { return true; } }

        public ReduceDurabilityAction(GameController gameController, BaseController source, PlayerCardController cardToReduce, int reductionAmount)
            : base(gameController, source)
        {
            CardToReduce = cardToReduce;
            ReductionAmount = reductionAmount;
			if(CardToReduce.Durability.HasValue) {
				NewDurabilityValue = CardToReduce.Durability.Value - ReductionAmount;
			}else {
				// A card with no durability value is treated as reaching 0, which leads to its
				// destruction in DoActionUsingCoroutines.
				NewDurabilityValue = 0;
			}
        }

        public override IEnumerator DoActionUsingCoroutines()
        {
            CardToReduce.PlayerCard.SetDurability(NewDurabilityValue);
            // Checks the card's durability after the write, so a null durability skips destruction
            // here.
            if (CardToReduce.Durability <= 0)
            {
                GameAction destroy = GameController.DestroyCard(this, CardToReduce, this.MageController);
                IEnumerator coroutine = GameController.DoAction(destroy);
                // The destroy coroutine is exhausted first and then started and yielded, following
                // the same pattern as other coroutine actions.
                GameController.ExhaustCoroutine(coroutine);
                yield return GameController.StartCoroutine(coroutine);
            }
            yield break;
        }

        public override string ToString()
        {
            return String.Format("[{0}: CardToReduce={1}, ReductionAmount={2}]", GetType().Name, CardToReduce.Identifier, ReductionAmount);
        }

        public override string ToFriendlyString(bool past)
        {
            string verb = past ? "lost" : "loses";
            // Reads the card's current durability, so after the action runs it shows what remains.
            // When nothing remains, the sentence is omitted.
            string remainingText = CardToReduce.Durability > 0 ? string.Format(" It has {0} durability remaining.", CardToReduce.Durability) : "";
            return String.Format("{0} {1} {2} durability.{3}", CardToReduce.Title, verb, ReductionAmount, remainingText);
        }
    }
}
