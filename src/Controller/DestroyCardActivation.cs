/*
 * Offers destroying one card as an activation, which is optional unless the caller says otherwise.
 * DoActivation journals the card and withdraws itself. It then runs the destroy action with the
 * first decision maker, or with null when there are none. After that action's coroutine finishes,
 * it records in WasCardDestroyed whether the card was actually destroyed.
 */
using Handelabra.AeonsEnd.Engine.Model;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.AeonsEnd.Engine.Controller {
    public class DestroyCardActivation : Activation {
        #region Properties
        public CardController CardToDestroy { get; private set; }
        public bool WasCardDestroyed { get; protected set; }
        public override string InstanceIdentifier { get { return "DestroyCard-" + this.CardToDestroy.IdentifierAndInstance + "-"; } }
        #endregion Properties

        public DestroyCardActivation(GameController gameController, BaseController source, IEnumerable<MageController> decisionMakers, CardController cardToDestroy, bool isOptional = true) : base(gameController, source, decisionMakers, false, false, isOptional) {
            this.CardToDestroy = cardToDestroy;
            // The flag starts false and is only set to true after a completed destroy action, so
            // reading it before DoActivation finishes gives false.
            WasCardDestroyed = false;
        }

        protected override string GetWarningOutput() {
            if(this.CardToDestroy == null) {
                return "CardToDestroy is null";
            }
            return null;
        }

        public override IEnumerator DoActivation() {
            this.RecordUseActivationJournalEntry(null, null, null, this.CardToDestroy.Card);
            this.DeactivateSelf();
            var destroy = this.GameController.DestroyCard(this, this.CardToDestroy, this.DecisionMakers.FirstOrDefault());
            var routine = this.GameController.DoAction(destroy, true, true);
            GameController.ExhaustCoroutine(routine);
            yield return GameController.StartCoroutine(routine);
            if(this.DidDestroyCard(destroy)) {
                WasCardDestroyed = true;
            }
        }

        public override string ToString() {
            return this.GetType().Name + ": CardToDestroy=" + this.CardToDestroy.IdentifierAndInstance + "]";
        }

        public override string ToFriendlyString() {
            return "Destroy " + this.CardToDestroy.Title + ".";
        }
    }
}
