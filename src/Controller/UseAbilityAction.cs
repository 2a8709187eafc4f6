/*
 * Has a mage use its ability by running the mage controller's UseAbility coroutine to completion
 * and then writing a journal entry for it. The friendly text names the mage and its AbilityTitle.
 */
using System.Collections;
using System.Collections.Generic;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class UseAbilityAction : GameAction
    {
        public MageController MageUsingAbility { get; private set; }

        public UseAbilityAction(GameController gameController, BaseController source, MageController mageUsingAbility) : base(gameController, source)
        {
            MageUsingAbility = mageUsingAbility;
        }

        public override bool ShouldUseCoroutines => true;
        public override IEnumerator DoActionUsingCoroutines()
        {
            IEnumerator routine = MageUsingAbility.UseAbility();
            GameController.ExhaustCoroutine(routine);
            yield return GameController.StartCoroutine(routine);

            // The journal entry is written only after the ability coroutine has been awaited, so
            // it follows any actions the ability started.
            Journal.RecordUseAbilityJournalEntry(Game, MageUsingAbility.Mage);
        }

        public override string ToFriendlyString(bool past = true)
        {
            string verbTense = past ? "used" : "uses";
            return MageUsingAbility.Title + " " + verbTense + " " + MageUsingAbility.AbilityTitle + ".";
        }

        public override string ToString()
        {
            // Passes the controller itself to Format, so its own ToString is what appears.
            return string.Format("[{0}: MageUsingAbility={1}]", this.GetType().Name, MageUsingAbility);
        }

    }
}
