/*
 * Controller for a nemesis card. On top of CardController it adds the card's tier, type, effect
 * texts and power counter, and it acts as a damage source. Power cards count down: TickPowerCount
 * lowers the counter by one through GameController and, once it reaches zero or below, resolves
 * the power effect and then moves the card to its owner's discard. An integer property stores the
 * turn index of the last activation, so HasActivatedThisTurn only has to compare it with the
 * current TurnIndex. Cards with a max life get a trigger that moves them to discard when damage
 * brings their life to zero or below.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class NemesisCardController : CardController, IDamageSource
    {

        //The model this controller is built on
        public NemesisCard NemesisCard
        {
            get
            {
                // Null when the card is not a NemesisCard, and every property below that reads
                // NemesisCard would then throw.
                return Card as NemesisCard;
            }
        }
        public int Tier
        {
            get
            {
                return NemesisCard.Tier;
            }
        }

        public NemesisCardType NemesisCardType
        {
            get
            {
                return NemesisCard.NemesisCardType;
            }
        }
        public string NemesisIdentifier
        {
            get
            {
                return NemesisCard.NemesisIdentifier;
            }
        }
        public IEnumerable<string> ImmediatelyEffectBody
        {
            get
            {
                return NemesisCard.ImmediatelyEffectBody;
            }
        }
        public IEnumerable<string> ShortImmediatelyEffectBody
        {
            get
            {
                return NemesisCard.ShortImmediatelyEffectBody;
            }
        }
        public IEnumerable<string> ToDiscardEffectBody
        {
            get
            {
                return NemesisCard.ToDiscardEffectBody;
            }
        }
        public IEnumerable<string> ShortToDiscardEffectBody
        {
            get
            {
                return NemesisCard.ShortToDiscardEffectBody;
            }
        }
        public IEnumerable<string> PowerEffectBody
        {
            get
            {
                return NemesisCard.PowerEffectBody;
            }
        }
        public IEnumerable<string> ShortPowerEffectBody
        {
            get
            {
                return NemesisCard.ShortPowerEffectBody;
            }
        }
        public IEnumerable<string> PersistentEffectBody
        {
            get
            {
                return NemesisCard.PersistentEffectBody;
            }
        }
        public IEnumerable<string> ShortPersistentEffectBody
        {
            get
            {
                return NemesisCard.ShortPersistentEffectBody;
            }
        }
        public int? InitialPowerCount
        {
            get
            {
                return NemesisCard.InitialPowerCount;
            }
        }
        public int? PowerCount
        {
            get
            {
                return NemesisCard.PowerCount;
            }
        }
        public Nemesis OwnerNemesis
        {
            get
            {
                return NemesisCard.OwnerNemesis;
            }
        }
        public bool IsAttack
        {
            get
            {
                return NemesisCard.IsAttack;
            }
        }
        public bool IsMinion
        {
            get
            {
                return NemesisCard.IsMinion;
            }
        }
        public bool IsPower
        {
            get
            {
                return NemesisCard.IsPower;
            }
        }
        public bool IsStrike
        {
            get
            {
                return NemesisCard.IsStrike;
            }
        }
        public bool IsCorruption
        {
            get
            {
                return NemesisCard.IsCorruption;
            }
        }
        public bool HasPersistentEffect
        {
            get
            {
                // True whenever the body enumerable is non-null, even when it is empty.
                return this.PersistentEffectBody != null;
            }
        }
        public IEnumerable<MageController> DecisionMakers
        {
            get
            {
                // Every mage in the game is a decision maker for nemesis cards.
                return MageControllers;
            }
        }
        private const string HasBeenActivatedThisTurnKey = "HasBeenActivatedThisTurn";
        public bool HasActivatedThisTurn
        {
            get
            {
                // The property defaults to -1 when it was never set. For example, a stored value
                // of 4 reads true during turn 4 and false from turn 5 on.
                return GameController.TurnIndex == this.GetPropertyInt(HasBeenActivatedThisTurnKey, -1);
            }
        }


        public NemesisCardController(GameController gameController, NemesisCard nemesisCard)
          : base(gameController, nemesisCard)
        {
            //Handle power tickers when not in play
            if (InitialPowerCount.HasValue)
            {
                // The counter is only reset when the card is out of play, so a card built while in
                // play keeps its model's current count.
                if (Card.OwnerLocation == null || !Card.IsInPlay)
                { SetInitialPowerCount(); }
            }

        }
        public override void AddTriggers()
        {

            // Only cards with a max life get the defeat trigger.
            if (MaxLife.HasValue)
            {
                // When damage to this card leaves its life at zero or below, the card moves to its
                // owner's discard with reason MinionLifeReducedToZero.
                AddTrigger<DealDamageAction>(
                    (DealDamageAction dd) => dd.DamageTarget.IsNemesisCard && dd.DamageTarget.ToNemesisCard() == this && this.Life <= 0,
                    (DealDamageAction dd) => this.GameController.DoAction(this.GameController.MoveCard(this, this, this.FindLocationController(this.Card.OwnerDiscard), MoveCardReason.MinionLifeReducedToZero, null)), TriggerTiming.After);
            }
            return;
        }
        //persistent effects are the definition, the trigger comes up with the conditions
        public virtual IEnumerator PersistentEffect()
        {
            // The base version records the activation turn, so an override that does not call base
            // will not update HasActivatedThisTurn.
            SetPropertyInt(HasBeenActivatedThisTurnKey, GameController.TurnIndex);
            yield return null;
            yield break;
        }
        //To discard effects are the definition, the trigger comes up with the conditions
        public virtual IEnumerator ToDiscardEffect(MageController mageResolvingEffect)
        {
            yield return null;
            yield break;
        }
        public virtual IEnumerator PowerEffect()
        {
            yield return null;
            yield break;
        }
        public virtual bool CanResolveToDiscardEffect(MageController mageResolvingEffect)
        {
            // By default no to-discard effect can be resolved.
            return false;
        }
        public void SetInitialPowerCount()
        {
            // A card without an initial count only logs a warning and keeps its counter unchanged.
            if (!InitialPowerCount.HasValue)
            {
                Log.Warning(Identifier + " does not have a power count.");
                return;
            }
            // Resets the counter to its initial value, whatever its current count is.
            NemesisCard.SetPowerCount(InitialPowerCount.Value);
        }
        public IEnumerator TickPowerCount()
        {
            if (PowerCount.HasValue)
            {
                // Lowers the counter by one, for example from 1 to 0.
                IEnumerator cr = GameController.DoAction(GameController.AdjustPowerCount(this, this, -1));
                GameController.ExhaustCoroutine(cr);
                yield return GameController.StartCoroutine(cr);
                // Using <= rather than == also catches a counter that has already gone below zero.
                if (PowerCount.Value <= 0)
                {
                    cr = GameController.DoAction(GameController.ResolveEffect(this, this, EffectType.Power, null));
                    GameController.ExhaustCoroutine(cr);
                    yield return GameController.StartCoroutine(cr);
                    // The card only moves to discard after its power effect has resolved.
                    cr = GameController.DoAction(GameController.MoveCard(this, this, FindLocationController(Card.OwnerDiscard), MoveCardReason.PowerActivated));
                    GameController.ExhaustCoroutine(cr);
                    yield return GameController.StartCoroutine(cr);
                }
                // The turn is recorded on every tick, whether or not the power fired.
                SetPropertyInt(HasBeenActivatedThisTurnKey, GameController.TurnIndex);
            }
            else
            {
                Log.Warning(Identifier + " does not have a power count.");
            }
        }
    }

}
