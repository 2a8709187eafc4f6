
/*
 * Marks another game action as unsuccessful. It only sets that action's success flag and does not
 * reverse anything the action has already done.
 */
namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class CancelAction : GameAction
    {
        public GameAction GameAction { get; protected set; }

		public CancelAction( GameController gameController, BaseController source, GameAction gameAction ) : base( gameController, source )
		{
            this.GameAction = gameAction;
        }

		public override void DoAction()
		{
            this.GameAction.SetSuccessful(false);
		}

		public override string ToString()
		{
			return string.Format( "[{0}: GameAction={1}]", GetType().Name, GameAction );
		}
        public override string ToFriendlyString(bool past)
        {
            string verb = (past) ? "was" : "is";
            // The cancelled action is always described in the present tense and quoted, followed
            // by the source of this cancel.
            return $"\"{this.GameAction.ToFriendlyString(false)}\" {verb} cancelled by {this.SourceString}.";
        }
    }
}
