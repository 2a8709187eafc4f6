/*
 * An action record that pairs a damage action with the card its damage goes to, described in both
 * the log text and the friendly text.
 */
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class RedirectDamageAction : GameAction
    {
        public DealDamageAction DealDamageAction {get; protected set;}
        public CardController NewTarget { get; protected set; }

        public RedirectDamageAction(GameController gameController, BaseController source, DealDamageAction dealDamageAction, CardController newTarget) : base(gameController, source)
        {
            this.DealDamageAction = dealDamageAction;
            this.NewTarget = newTarget;
        }

        public override void DoAction()
        {
        }

        public override string ToString()
        {
            // The damage action is passed to Format whole, so its own ToString appears inside this
            // one.
            return string.Format("[{0}: NewTarget={1}, DealDamageAction={2}]", this.GetType().Name, NewTarget.Identifier, DealDamageAction);
        }

        public override string ToFriendlyString(bool past)
        {
            string verbTense = past ? "was" : "is";
            // The friendly text names the new target by Identifier rather than Title.
            return $"Damage to {NewTarget.Identifier} {verbTense} redirected.";
        }
    }
}
