/*
 * A game action that changes how much Aether one mage holds, either by a signed amount or by
 * clearing it all, and records the change in the game journal. The five-argument constructor
 * stores an amount and optional spend restrictions. The three-argument constructor sets
 * IsResetting and captures the negated total at construction time. DoAction uses that mode and the
 * sign of AdjustmentValue to call AddAether, SpendAether or ResetAether on the Mage model. The two
 * text methods describe the same amount for logs and players.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class AdjustAetherAmountAction : GameAction
    {
        public MageController MageToAdjust { get; protected set; }
        public int AdjustmentValue { get; protected set; }

        /// <summary>
        /// Aether types the amount is restricted to. For gains, a non-empty set is copied into a
        /// new list for AddAether; for spends, it is passed straight to SpendAether.
        /// </summary>
        public IEnumerable<AetherType> SpendAetherTypes { get; protected set; }

        /// <summary>
        /// Set only by the reset constructor; when true, DoAction ignores SpendAetherTypes and
        /// clears the pool.
        /// </summary>
        public bool IsResetting { get; private set; }

        public AdjustAetherAmountAction(GameController gameController, BaseController source, MageController mage, int adjustmentValue, IEnumerable<AetherType> spendAetherTypes) : base(gameController, source)
        {
            this.MageToAdjust = mage;
            this.AdjustmentValue = adjustmentValue;
            this.SpendAetherTypes = spendAetherTypes;
        }

        public AdjustAetherAmountAction(GameController gameController, BaseController source, MageController mage) : base(gameController, source)
        {
            this.MageToAdjust = mage;
            // Captured at construction, so the friendly text reports the amount held then; a mage
            // holding 4 Aether gets -4 here, shown as "loses 4".
            this.AdjustmentValue = -mage.AetherTotal;
            this.IsResetting = true;
        }

        public override void DoAction()
        {
            Mage mageModel = MageToAdjust.Mage;

            if (mageModel != null)
            {
                if (IsResetting)
                {
                    // The old count is read before ResetAether so the journal entry can show the
                    // drop, with 0 recorded as the new value.
                    int oldVal = mageModel.Aether.Count();
                    mageModel.ResetAether();
                    GameController.Journal.RecordAdjustAetherJournalEntry(Game, MageToAdjust.Mage, 0, oldVal, IsResetting);
                }
                else
                {
                    int oldVal = mageModel.Aether.Count();
                    // Computed before the model changes, so the journal gets before and after
                    // counts; for 3 held and an adjustment of -2, oldVal is 3 and newVal is 1.
                    int newVal = mageModel.Aether.Count() + AdjustmentValue;

                    if (AdjustmentValue > 0)
                    {
                        List<AetherType> spendingAetherTypes = null;
                        // A null or empty restriction set reaches AddAether as null rather than as
                        // an empty list.
                        if (SpendAetherTypes != null && SpendAetherTypes.Any())
                        {
                            spendingAetherTypes = new List<AetherType>();
                            spendingAetherTypes.AddRange(SpendAetherTypes);
                        }

                        mageModel.AddAether(AdjustmentValue, spendingAetherTypes);
                    }
                    else if (AdjustmentValue < 0)
                    {
                        if (SpendAetherTypes == null || !SpendAetherTypes.Any())
                        {
                            // Only a warning is logged; the spend still goes ahead with whatever
                            // SpendAetherTypes holds.
                            Log.Warning("Mage tried to spend Aether without provided any SpendAetherTypes!");
                        }
                        // Negated so SpendAether receives a positive count, for example -2 becomes
                        // 2.
                        mageModel.SpendAether(-AdjustmentValue, SpendAetherTypes);
                    }
                    else
                    {
                        // With a zero adjustment newVal equals the current count, so this resets
                        // only when the pool is already at 0 or below.
                        if (newVal <= 0)
                        {
                            mageModel.ResetAether();
                        }
                    }
                   
                    GameController.Journal.RecordAdjustAetherJournalEntry(Game, MageToAdjust.Mage, newVal, oldVal, IsResetting);
                }
            }
        }

        public override string ToString()
        {
            return string.Format("[{0}: Mage={1}, AdjustmentValue={2}]", this.GetType().Name, MageToAdjust.Identifier, AdjustmentValue);
        }

        public override string ToFriendlyString(bool past)
        {
            if (!IsResetting)
            {
                string verbTense = "";
                if (past)
                {
                    verbTense = AdjustmentValue > 0 ? "gained" : "spent";
                }
                else
                {
                    verbTense = AdjustmentValue > 0 ? "gains" : "spends";
                }

                string aetherNum = Math.Abs(AdjustmentValue).ToString();
                string spendAetherTypeText = "";

                // Restriction text is added only for gains, and only the first listed type is
                // named; a Vortex restriction gets its own phrase instead of the lowercased,
                // pluralized enum name.
                if (AdjustmentValue > 0 && SpendAetherTypes != null && SpendAetherTypes.Any())
                {
                    AetherType type = SpendAetherTypes.First();
                    string typeString = type.ToString().ToLower() + "s";
                    if (type == AetherType.Vortex)
                    {
                        typeString = "cards from the Vortex Deck";
                    }

                    spendAetherTypeText = " that can only be spent on " + typeString;
                }

                // AetherTotal is read when this method is called, so after DoAction the reported
                // total includes the change.
                return string.Format("{0} {1} {2} Aether{3}; they now have {4} Aether total.", MageToAdjust.Title, verbTense, aetherNum, spendAetherTypeText, MageToAdjust.AetherTotal);
            }
            else
            {
                string verbTense = past ? "lost" : "loses";
                // -AdjustmentValue turns the negative reset amount back into the positive count
                // lost.
                return string.Format("{0}'s {1} {2} unspent aether.", MageToAdjust.Title, verbTense, -AdjustmentValue);
            }
        }
    }
}
