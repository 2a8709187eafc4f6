/*
 * Wraps a DamageTarget model, exposing its life values and classifying the controller by its
 * runtime subtype. IsTargettable combines that classification with card play state and
 * nemesis-specific target membership to decide whether damage can be aimed at it. The To
 * conversion methods are type casts that return null on a mismatch.
 */
using System;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class DamageTargetController : BaseController
    {
        public override BaseModel BaseModel { get { return DamageTarget; } }
        public DamageTarget DamageTarget { get; private set; }

        public int? Life { get { return DamageTarget.Life; } }
        public int? MaxLife { get { return DamageTarget.MaxLife; } }

        /// <summary>
        /// A controller is a target only when both Life and MaxLife have values.
        /// </summary>
        public bool IsTarget { get { return Life.HasValue && MaxLife.HasValue; } }

        public bool IsTurnTaker { get { return this is TurnTakerController; } }
        public bool IsMage { get { return this is MageController; } }
        public bool IsNemesis { get { return this is NemesisController; } }
        public bool IsNemesisCard { get { return this is NemesisCardController; } }
        public bool IsNemesisSpecificTarget { get { return NemesisController.NemesisSpecificTargets.Contains(this); } }
        public bool IsTargettable
        {
            get
            {
                // Checked in order: turn takers are always targettable, cards only while in play,
                // and anything else only if it is a nemesis-specific target.
                if (IsTurnTaker)
                    return true;

                if (this is CardController && (this as CardController).IsInPlay)
                    return true;

                if (IsNemesisSpecificTarget)
                    return true;

                return false;
            }
        }
        /// <summary>
        /// Gravehold is recognised only by an exact identifier match.
        /// </summary>
        public bool IsGravehold { get { return Identifier == "Gravehold"; } }

        public DamageTargetController(GameController gameController, DamageTarget damageTarget) : base(gameController)
        {
            DamageTarget = damageTarget;
        }

        /// <summary>
        /// Each conversion uses "as", so it returns null when the controller is not of that
        /// subtype.
        /// </summary>
        public TurnTakerController ToTurnTaker() { return this as TurnTakerController; }
        public MageController ToMage() { return this as MageController; }
        public NemesisController ToNemesis() { return this as NemesisController; }
        public NemesisCardController ToNemesisCard() { return this as NemesisCardController; }

        #region Log Lifecycle
        public override string ToString()
        {
            return string.Format("[DamageTargetController Identifier={0} Life={1} IsTargettable={2}]", Identifier, Life, IsTargettable);
        }
        #endregion
    }
}
