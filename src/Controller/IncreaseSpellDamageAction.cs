/*
 * Permanently raises a spell card's damage by accumulating a bonus in an integer card property,
 * and describes the increase.
 */
using System;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class IncreaseSpellDamageAction : GameAction
    {
        public SpellPlayerCardController SpellToIncrease { get; protected set; }

        public int IncreaseValue { get; protected set; }

        public IncreaseSpellDamageAction(GameController gameController, BaseController source, SpellPlayerCardController spellToIncrease, int increaseValue)
            : base(gameController, source)
        {
            SpellToIncrease = spellToIncrease;
            IncreaseValue = increaseValue;
        }

        public override void DoAction()
        {
            // Reads the stored bonus, defaulting to 0, and writes back the sum, so repeated
            // actions stack. For example, a stored bonus of 2 plus an IncreaseValue of 1 becomes
            // 3.
            SpellToIncrease.Card
                .SetPropertyInt(
                    "VortexDamageIncreaseKey"
                    ,SpellToIncrease.Card.GetPropertyInt("VortexDamageIncreaseKey", 0) + IncreaseValue);
        }

        public override string ToString()
        {
            return string.Format("{0}, SpellToIncrease={1}", string.Format("[{0}: IncreaseValue={1}]", GetType().Name, IncreaseValue), SpellToIncrease);
        }

        public override string ToFriendlyString(bool past)
        {
            string action = "permanently increases " + SpellToIncrease.Title + "'s damage by";
            // Uses the magnitude, so the text always shows a non-negative number.
            string value = Math.Abs(IncreaseValue).ToString();
            return Title + " " + action + " " + value + ".";
        }
    }
}
