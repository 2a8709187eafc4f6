/*
 * Ends the game by storing the given EndingResult on the game model, and does nothing else.
 * ToFriendlyString turns each known result into a narrative line and gives a generic line for any
 * other value.
 */
using Handelabra.AeonsEnd.Engine.Model;
namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class GameOverAction : GameAction
    {
        public EndingResult EndingResult { get; private set; }

        public GameOverAction(GameController gameController, BaseController source, EndingResult endingResult) : base (gameController, source)
        {
            this.EndingResult = endingResult;
        }

        public override void DoAction()
        {
            Game.SetGameOverEndingResult(EndingResult);
        }

        public override string ToFriendlyString(bool past)
        {
            // The text is the same whether past is true or false. Each win or loss result has its
            // own line.
            switch (EndingResult)
            {
                case EndingResult.WinNemesisDestroyed:
                    return "The mages have vanished the nemesis... for now...";
                case EndingResult.WinNemesisNoCards:
                    return "The nemesis no longer has any aid and retreats... for now...";
                case EndingResult.LoseMagesExhausted:
                    return "The mages are all exhausted and can no longer protect Gravehold...";
                case EndingResult.LoseGraveholdDestroyed:
                    return "The mages have failed to protect Gravehold. All hope is lost.";
                case EndingResult.LoseUniqueNemesis:
                    return "The nemesis has triumphed over the defenders of Gravehold.";
            }
            // Any EndingResult value not listed in the switch falls through to this line.
            return "The game has ended with an unknown EndingResult...";
        }

        public override string ToString()
        {
            return string.Format("[{0}: EndingResult={1}]", GetType().Name, EndingResult);
        }
    }
}
