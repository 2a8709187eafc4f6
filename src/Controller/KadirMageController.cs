/*
 * Gives this mage an ability that returns up to three spells from its own discard pile to its hand
 * and then lets each open breach hold two spells for the rest of that turn. Using the ability
 * stores the current turn index in a persisted property. AskForMaxNumberOfSpellsForBreach reads
 * that index to answer the engine's breach-capacity question, and a trigger clears it after the
 * end-of-turn state is left.
 */
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using Handelabra.AeonsEnd.Engine.Model;
using Handelabra.AeonsEnd.Engine;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class KadirMageController : MageController
    {
        /// <summary>
        /// Turn index on which the ability was last used, or null if it was not used; it is kept
        /// through GetPropertyInt and SetPropertyInt rather than a field.
        /// </summary>
        public int? PrepSpellsTurnIndex
        {
            get { return GetPropertyInt("PrepSpellsTurnIndex"); }
            set { SetPropertyInt("PrepSpellsTurnIndex", value); }
        }

        public KadirMageController(GameController gameController, Mage mage)
            : base(gameController, mage)
        {
            // Setup that can only be done after the GameController is instantiated.
            AddToAskList(AskType.MaxNumberOfSpellsForBreach);
        }

        public override void AddTriggers()
        {
            base.AddTriggers();

            // The HasValue check limits this to turns where the ability ran, and it fires after
            // leaving the end-of-turn state, so the two-spell limit ends with that turn.
            AddTrigger<ChangeStateAction>(a => PrepSpellsTurnIndex.HasValue && a.FromStateController.IsEndOfTurn, ResetPrepSpellsTurnIndexResponse, TriggerTiming.After, TriggerPriority.Standard);
        }

        private IEnumerator ResetPrepSpellsTurnIndexResponse(ChangeStateAction action)
        {
            PrepSpellsTurnIndex = null;
            yield return null;
        }

        public override IEnumerator UseAbility()
        {
            // Selection is skipped when the discard pile is empty, but the turn index below is
            // still recorded.
            if (MageController != null && MageController.Discard.CardControllers.Any())
            {
                // The filter admits only spells lying in this mage's own discard, and isOptional
                // lets the player move from zero to three of them.
                IEnumerator coroutine = GameController.SelectPlayerCardsAndDoAction(this, (PlayerCardController pc) => pc.IsSpell && pc.OwnerLocationController.IsDiscard && pc.OwnerLocationController.OwnerMageController == MageController, (CardController pc) =>
                {
                    GameAction move = GameController.MoveCard(this, pc, MageController.Hand, MoveCardReason.MoveCardToHand);
                    return GameController.DoAction(move);
                }, SelectCardReason.MoveCardToHand, isOptional: true, numberOfCards: 3);
                GameController.ExhaustCoroutine(coroutine);
                yield return GameController.StartCoroutine(coroutine);
            }
            // This is recorded after the moves finish, so the breach limit applies for the rest of
            // this turn.
            PrepSpellsTurnIndex = GameController.TurnIndex;
        }

        public override int? AskForMaxNumberOfSpellsForBreach(BreachController breach)
        {
            // The answer is 2 only for open breaches during the same turn as the ability;
            // returning null leaves the limit to other answers.
            if (PrepSpellsTurnIndex == GameController.TurnIndex && breach.IsOpen)
                return 2;
            return null;
        }
    }
}
