/*
 * Exhausts a mage. It damages Gravehold based on the mage's remaining life, clears that life, runs
 * Unleash twice, runs a breach selection and destruction for the mage, and removes every charge
 * the mage has. Each step runs as a nested action or coroutine that is awaited before the next
 * begins, so later steps see the results of earlier ones. The damage source is read from
 * SourceController cast to DealDamageAction. A null or already exhausted mage only produces a log
 * warning.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class ExhaustMageAction : GameAction
    {
        public MageController MageToExhaust { get; protected set; }

        public override bool ShouldUseCoroutines => true;

        public ExhaustMageAction(GameController gameController, BaseController source, MageController mage) : base(gameController, source)
        {
            this.MageToExhaust = mage;
        }

        public override IEnumerator DoActionUsingCoroutines()
        {
            // The IsExhausted check keeps a second exhaust of the same mage from repeating the
            // steps below.
            if (MageToExhaust != null && !MageToExhaust.IsExhausted)
            {
                // kill the mage
                IDamageSource damageSource = (SourceController as DealDamageAction).DamageSource;
                // Damage is the mage's life negated and doubled, so a mage at -3 life deals 6
                // damage to Gravehold and one at 0 deals 0; life is read here before it is
                // cleared.
                var coroutine = GameController.DealDamage(this, damageSource, -2 * (int)MageToExhaust.Life, GraveholdController, null, null, null);
                GameController.ExhaustCoroutine(coroutine);
                yield return GameController.StartCoroutine(coroutine);

                // clear life
                MageToExhaust.Mage.SetLife(null);

                // unleash twice
                GameAction unleash = GameController.Unleash(this);
                // Each unleash is built and run as its own action; the first is awaited before the
                // second is created.
                coroutine = GameController.DoAction(unleash, true, true);
                GameController.ExhaustCoroutine(coroutine);
                yield return GameController.StartCoroutine(coroutine);

                // Second unleash, created only after the first has fully resolved.
                unleash = GameController.Unleash(this);
                coroutine = GameController.DoAction(unleash, true, true);
                GameController.ExhaustCoroutine(coroutine);
                yield return GameController.StartCoroutine(coroutine);

                // destroy a breach
                coroutine = GameController.SelectAndDestroyBreach(this, MageToExhaust, null, null);
                // The breach selection runs for the exhausted mage and is awaited before charges
                // are touched.
                GameController.ExhaustCoroutine(coroutine);
                yield return GameController.StartCoroutine(coroutine);

                // remove all charges
                GameAction adjustCharges = GameController.AdjustCharges(this, MageToExhaust, -MageToExhaust.Charges, true);
                // Adjusting by the negated current count leaves the mage at zero charges; 3
                // charges gives an adjustment of -3.
                coroutine = GameController.DoAction(adjustCharges, true, true);
                GameController.ExhaustCoroutine(coroutine);
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                // Also reached when the mage exists but is already exhausted, not only when it is
                // null.
                Log.Warning("Attempted to exhaust a null mage!");
            }
        }

        public override string ToString()
        {
            return "[" + this.GetType().Name + ": Mage=" + MageToExhaust.Identifier + "]";
        }

        public override string ToFriendlyString(bool past)
        {
            string verbTense = past ? "became" : "is";
            return MageToExhaust.Title + " " + verbTense + " exhausted.";
        }
    }
}
