/*
 * Resolves one named effect of a card controller. It uses TypeOfEffect to choose which effect
 * coroutine to ask that controller for, then awaits it. ToDiscard, Persistent and Power effects
 * come from a NemesisCardController, and WhilePrepped comes from a SpellPlayerCardController.
 * Other types, or no type, only log a warning and resolve nothing. The chosen enumerator stays in
 * EffectEnumerator after it runs.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class ResolveEffectAction : GameAction
    {
        public BaseController ControllerWithEffect { get; protected set; }
        /// <summary>
        /// Set only inside DoActionUsingCoroutines; stays null when the type is missing or has no
        /// case, or when a ToDiscard has no resolving mage.
        /// </summary>
        public IEnumerator EffectEnumerator { get; private set; }
        public EffectType? TypeOfEffect { get; protected set; }
        /// <summary>
        /// Needed only for ToDiscard, whose effect is run against this mage.
        /// </summary>
        public MageController MageResolvingEffect { get; protected set; }

        public override bool ShouldUseCoroutines => true;

        public ResolveEffectAction(GameController gameController, BaseController source, BaseController controllerWithEffect, EffectType? effectType = null, MageController mageResolvingEffect = null) : base(gameController, source)
        {
            ControllerWithEffect = controllerWithEffect;
            TypeOfEffect = effectType;
            MageResolvingEffect = mageResolvingEffect;
        }

        public override IEnumerator DoActionUsingCoroutines()
        {
            if(TypeOfEffect != null)
            {
                switch((EffectType)TypeOfEffect)
                {
                    case EffectType.ToDiscard:
                        if (MageResolvingEffect != null)
                        {
                            // ControllerWithEffect is cast with as, so this branch expects a
                            // NemesisCardController to supply the effect.
                            NemesisCardController nemesisController = ControllerWithEffect as NemesisCardController;
                            EffectEnumerator = nemesisController.ToDiscardEffect(MageResolvingEffect);
                        }
                        else
                        {
                            Log.Warning("ToDiscard effects requires MageResolvingEffect not be null");
                        }
                        break;
                    case EffectType.Persistent:
                        NemesisCardController persistController = ControllerWithEffect as NemesisCardController;
                        EffectEnumerator = persistController.PersistentEffect();
                        break;
                    case EffectType.Power:
                        NemesisCardController powerController = ControllerWithEffect as NemesisCardController;
                        EffectEnumerator = powerController.PowerEffect();
                        break;
                    case EffectType.WhilePrepped:
                        // WhilePrepped effects come from the spell controller instead of a nemesis
                        // card.
                        SpellPlayerCardController spellController = ControllerWithEffect as SpellPlayerCardController;
                        EffectEnumerator = spellController.WhilePreppedEffect();
                        break;
                    // Any type without a case above, such as Cast or Strike, falls here and
                    // nothing is resolved.
                    default:
                        Log.Warning("Unimplemented effect type");
                        break;
                }
            }
            else
            {
                Log.Warning("Unimplemented effect type");
            }

            // The null check covers every path that logged a warning instead of picking an effect.
            if (EffectEnumerator != null)
            {
                GameController.ExhaustCoroutine(EffectEnumerator);
                yield return GameController.StartCoroutine(EffectEnumerator);
            }
        }

        public override string ToString()
        {
            // A null TypeOfEffect is printed as "Immediately" in the log string.
            string typeString = "Immediately";
            if (TypeOfEffect != null)
            {
                typeString = TypeOfEffect.ToString();
            }
            return string.Format("[{0}: Card={1}, EffectType={2}, MageResolvingEffect={3}]", GetType().Name, ControllerWithEffect.Identifier, typeString, MageResolvingEffect);
        }

        public override string ToFriendlyString(bool past)
        {
            string typeString;
            // Each listed type maps to a readable label; an unlisted or null type yields an empty
            // label.
            switch (TypeOfEffect)
            {
                case EffectType.Cast:
                    typeString = "Cast ";
                    break;
                case EffectType.Persistent:
                    typeString = "Persistent";
                    break;
                case EffectType.Power:
                    typeString = "Power";
                    break;
                case EffectType.ToDiscard:
                    typeString = "To Discard";
                    break;
                case EffectType.WhilePrepped:
                    typeString = "While Prepped";
                    break;
                case EffectType.Strike:
                    typeString = "Strike";
                    break;
                default:
                    typeString = "";
                    break;
            }

            string verbTense = past ? "was activated" : "activates";

            return "The " + typeString + " effect on " + ControllerWithEffect.Title + " " + verbTense + ".";
        }
    }
}
