using System.Collections;
using System.Collections.Generic;
using Handelabra;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class CorruptionCardController : CrookedMaskNemesisCardController
    {
        public CorruptionCardController(GameController gameController, Engine.Model.NemesisCard nemesisCard): base(gameController, nemesisCard)
        {
            this.OwnerMage = null;

            // A card whose location belongs to a non-mage turn taker stays unowned, and OwnerDeck
            // then falls back to the nemesis deck.
            if (this.OwnerLocationController != null && this.OwnerLocationController.OwnerTurnTakerController.IsMage)
            {
                this.OwnerMage = this.OwnerLocationController.OwnerTurnTakerController.ToMage();
            }
        }

        public int? ResolvedTurnIndex
        {
            get
            {
                return this.GetPropertyInt("ResolvedTurnIndex");
            }
            set
            {
                this.SetPropertyInt("ResolvedTurnIndex", value);
            }
        }
        //Which mage player is corrupted?
        public MageController OwnerMage
        {
            get
            {
                // Ownership lives in a stored property rather than a field, so it is read back
                // fresh on each access and is null when no mage is recorded.
                TurnTakerController ownerMage = this.GetPropertyTurnTakerController("CorruptionOwnerMage");
                MageController ownerMageController = null;
                if (ownerMage != null)
                    ownerMageController = ownerMage.ToMage();
                return ownerMageController;
            }
            set
            {
                this.SetPropertyTurnTaker("CorruptionOwnerMage", value);
            }
        }
        public override void AddTriggers()
        {
            base.AddTriggers();
            // At the end of the turn, forget the turn this card resolved in.
            this.AddTrigger<ChangeStateAction>((ChangeStateAction a) => this.ResolvedTurnIndex.HasValue && a.ToStateController.IsEndOfTurn, this.ResetResolvedTurnIndexResponse, TriggerTiming.After);
        }

        private IEnumerator ResetResolvedTurnIndexResponse(ChangeStateAction action)
        {
            this.ResolvedTurnIndex = null;
            yield return null;
        }

        public IEnumerator BaseResolveCorruption()
        {
            // This card resolves and is destroyed.
            this.ResolvedTurnIndex = base.GameController.TurnIndex;
            
            // The card's effect runs to completion before the card is destroyed, so an override of
            // ResolveCorruption still sees the card in play and its owner set.
            IEnumerator resolveCo = ResolveCorruption();
            this.GameController.ExhaustCoroutine(resolveCo);
            yield return this.GameController.StartCoroutine(resolveCo);
            
            GameAction action = base.GameController.DestroyCard(this, this, this.NemesisController);
            resolveCo = this.GameController.DoAction(action, true, true);
            this.GameController.ExhaustCoroutine(resolveCo);
            yield return this.GameController.StartCoroutine(resolveCo);
            
            // Ownership is reset only after the destroy action finishes, because OwnerDeck and
            // DiscardDestination read OwnerMage to decide where the destroyed card goes. A card
            // sent to a mage's discard belongs to that mage; one back in the corruption deck to none.
            this.OwnerMage = this.OwnerLocationController.OwnerMageController;
        }

        /// <summary>
        /// Default corruption does nothing; subclasses override this with the card's effect.
        /// </summary>
        public virtual IEnumerator ResolveCorruption()
        {
            yield return null;
            yield break;
        }

        // Under the Mage's deck if owned, otherwise Crooked Mask's deck.
        public override LocationController OwnerDeck
        {
            get
            {
                if(this.OwnerMage != null)
                    return OwnerMage.Deck;  
                return NemesisController.NemesisSpecificDeck;
                
            }
        }

        // Into the Mage's discard if owned.
        public override LocationController DiscardDestination
        {
            get
            {
                if(this.OwnerMage != null)
                    return OwnerMage.Discard;                
                return base.DiscardDestination;
            }
        }
    }
}
