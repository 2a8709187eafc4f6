/*
 * Lets this mage respond when a card play has just moved a nemesis attack or power card into a
 * play area: the mage can use the ability to cancel that play and discard the card. The move
 * trigger stores the triggering PlayCardAction in a field. It then offers an exclusive choice
 * between using the ability and continuing, and UseAbility reads the stored field. A second
 * trigger clears the field before the game leaves a nemesis draw state.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.AeonsEnd.Engine.Model;
using Handelabra;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class AdelheimMageController : MageController
    {
        /// <summary>
        /// The play that UseAbility will cancel. It is null until the move trigger fires, and it is
        /// set back to null whenever a nemesis draw state ends.
        /// </summary>
        private PlayCardAction _playCardAction = null;

        public AdelheimMageController(GameController gameController, Model.Mage mage) : base(gameController, mage)
        {
        }

        public override void AddTriggers()
        {
            base.AddTriggers();

            // This fires only after the move, only if the mage has enough charges and this state
            // allows the ability, and only for moves made by a PlayCardAction.
            this.AddTrigger<MoveCardAction>(a => HasEnoughChargesToActivateAbility() && ShouldActivateAbilityDuringState(StateController) && a.SourceController is PlayCardAction && a.ToLocationController.IsPlayArea && a.CardBeingMoved.IsNemesisCard && (a.CardBeingMoved.ToNemesisCard().IsAttack || a.CardBeingMoved.ToNemesisCard().IsPower), ActivateAetherealWardResponse, TriggerTiming.After);
            // Runs before the state changes, so a play recorded during a nemesis draw does not
            // carry over into later states.
            this.AddTrigger<ChangeStateAction>(a => IsNemesisDrawState(a.FromStateController), ResetPlayCardActionPropertyResponse, TriggerTiming.Before);
        }

        private IEnumerator ResetPlayCardActionPropertyResponse(ChangeStateAction action)
        {
            _playCardAction = null;
            yield return null;
        }

        private bool IsNemesisDrawState(StateController state)
        {
            return state != null && state.IsDraw && state.OwnerTurnTakerController.IsNemesis;
        }

        private IEnumerator ActivateAetherealWardResponse(MoveCardAction action)
        {
            _playCardAction = action.SourceController as PlayCardAction;

            var activations = new List<Activation>();
            activations.Add(CreateAbilityActivation(this));
            activations.Add(CreateContinueActivation(this, ContinueReason.FinishedUsingAbilities));

            IEnumerator c = GameController.ActivateExclusive(this, activations);
            GameController.ExhaustCoroutine(c);
            yield return GameController.StartCoroutine(c);
        }

        public override IEnumerator UseAbility()
        {
            // Removes any offered ability activation for this mage before the effect resolves.
            GameController.Deactivate(this, (a) => a is AbilityActivation && (a as AbilityActivation).MageToUseAbility == this);

            // An already resolved play can no longer be cancelled, so that case only logs a
            // warning.
            if (_playCardAction != null && !_playCardAction.IsResolved())
            {
                var action = GameController.CancelAction(this, _playCardAction);
                IEnumerator c = GameController.DoAction(action);
                GameController.ExhaustCoroutine(c);
                yield return GameController.StartCoroutine(c);

                // After the cancel, the card that was being played is discarded.
                c = GameController.DiscardCard(this, _playCardAction.CardBeingPlayed);
                GameController.ExhaustCoroutine(c);
                yield return GameController.StartCoroutine(c);
            }
            else
            {
                Log.Warning(GetType().Name + ".UseAbility() was somehow called while the PlayCardAction was either null or already resolved.");
            }
        }
    }
}
