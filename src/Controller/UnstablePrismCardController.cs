/*
 * Gives a choice between gaining 2 aether and playing a gem from hand twice, then destroying it.
 * The gem path stores progress in card properties: GemPlayed holds the gem's identifier and
 * NumberOfCardsPlayed counts its plays. PlayDestroyResponse plays one gem, which GemPlayedResponse
 * records, and FinishPlayingAndDestroy plays it again until there are two plays, then destroys it.
 * If the game is resumed mid-sequence, ContinueMidCoroutine finds the gem and finishes the
 * sequence. Clearing both properties at the end marks the card finished.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using Handelabra.AeonsEnd.Engine.Model;
using Handelabra.AeonsEnd.Engine.Controller;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class UnstablePrismCardController : PlayerCardController
    {
        private string GemPlayed
        {
            get
            {
                return GetPropertyString("GemPlayed");
            }
            set
            {
                SetPropertyString("GemPlayed", value);
            }
        }

        /// <summary>
        /// Null means no gem sequence is running, and HasContinuableCoroutineFinished relies on
        /// that.
        /// </summary>
        private int? NumberOfCardsPlayed
        {
            get
            {
                return GetPropertyInt("NumberOfCardsPlayed");
            }
            set
            {
                SetPropertyInt("NumberOfCardsPlayed", value);
            }
        }

        public UnstablePrismCardController(GameController gameController, PlayerCard playerCard)
            : base(gameController, playerCard)
        {
            AddToAskList(AskType.CanContinueMidCoroutine);
        }

        public override IEnumerator Play()
        {
            // The gem option is available only while the owner has a gem in hand.
            var playFetchDestroyEffect = new Effect(GameController, "Play a gem in hand twice and destroy it", () => PlayDestroyResponse(), () => OwnerMageController.Hand.FindPlayerCardControllersAtLocation((PlayerCardController cc) => cc.IsGem).Any());
            var aetherEffect = new Effect(GameController, "Gain 2 {Aether}", GainAetherResponse);
            IEnumerator coroutine = GameController.ActivateSelectEffect(this, new Effect[] {playFetchDestroyEffect, aetherEffect});
            GameController.ExhaustCoroutine(coroutine);
            yield return GameController.StartCoroutine(coroutine);
        }

        private IEnumerator GainAetherResponse()
        {
            IEnumerator coroutine = GameController.DoAction(GameController.GainAether(this, OwnerMageController, 2), true);
            GameController.ExhaustCoroutine(coroutine);
            yield return GameController.StartCoroutine(coroutine);
        }

        private IEnumerator PlayDestroyResponse()
        {
            // Starts at 0 rather than null, which marks a sequence as running and lets the
            // increments count up.
            NumberOfCardsPlayed = 0;

            IEnumerable<PlayerCardController> gems = OwnerMageController.Hand.FindPlayerCardControllersAtLocation((PlayerCardController pcc) => pcc.IsGem);
            List<PlayCardActivation> storedResults = new List<PlayCardActivation>();
            // Each play of the chosen gem goes through GemPlayedResponse, which records the gem
            // and counts the play.
            IEnumerator coroutine = GameController.ActivatePlayCards(this, gems, true, storedResults, 2, false, GemPlayedResponse);
            GameController.ExhaustCoroutine(coroutine);
            yield return GameController.StartCoroutine(coroutine);

            coroutine = FinishPlayingAndDestroy();
            GameController.ExhaustCoroutine(coroutine);
            yield return GameController.StartCoroutine(coroutine);
        }

        private IEnumerator GemPlayedResponse(CardController cc)
        {
            GemPlayed = cc.IdentifierAndInstance;
            NumberOfCardsPlayed += 1;
            yield return null;
        }

        private IEnumerator FinishPlayingAndDestroy(IEnumerator subCoroutine = null)
        {
            // The gem is looked up by identifier because only that string is kept in properties.
            var gem = FindCardController((CardController cc) => cc.IdentifierAndInstance == GemPlayed);
            if(gem != null)
            {
                // After one play during activation the count is 1, so the gem is played once more
                // and the count reaches 2; the loop stops early if the gem has left play and hand.
                while(NumberOfCardsPlayed < 2 && (gem.IsInPlay || gem.IsInHand))
                {
                    // When resuming, the interrupted play's continuation counts as one of the two
                    // plays, and then it is dropped.
                    if(subCoroutine != null)
                    {
                        GameController.ExhaustCoroutine(subCoroutine);
                        yield return GameController.StartCoroutine(subCoroutine);
                        subCoroutine = null;
                    }
                    else
                    {
                        IEnumerator coroutine2 = GameController.DoAction(GameController.PlayCard(this, gem), true);
                        GameController.ExhaustCoroutine(coroutine2);
                        yield return GameController.StartCoroutine(coroutine2);
                    }

                    NumberOfCardsPlayed += 1;
                }

                // A gem that is no longer in play or in hand is left alone.
                if (gem.IsInPlay || gem.IsInHand)
                {
                    IEnumerator coroutine = GameController.DoAction(GameController.DestroyCard(this, gem, MageController), true);
                    GameController.ExhaustCoroutine(coroutine);
                    yield return GameController.StartCoroutine(coroutine);
                }
            }
            else
            {
                Log.Warning("Unstable Prism tried to destroy the gem, but couldn't find it: " + GemPlayed);
            }

            // Both properties are cleared on every path, so the card then reports its sequence as
            // finished.
            ClearProperty("GemPlayed");
            ClearProperty("NumberOfCardsPlayed");
            yield break;
        }

        public override bool? HasContinuableCoroutineFinished()
        {
            return NumberOfCardsPlayed == null;
        }
        public override IEnumerator ContinueMidCoroutine(BaseController subControllerToContinue = null)
        {
            // A count of 0 means the interruption happened during the first play, so the gem is
            // taken from the controller being continued.
            if(NumberOfCardsPlayed < 1)
            {
                GemPlayed = (subControllerToContinue as CardController).IdentifierAndInstance;
            }
            if(GemPlayed != null)
            {
                // The continuation of the interrupted play, if there is one, is passed in to run
                // first.
                return FinishPlayingAndDestroy(subControllerToContinue == null ? null : subControllerToContinue.ContinueMidCoroutine());
            }

            return base.ContinueMidCoroutine();
        }
    }
}
