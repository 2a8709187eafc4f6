using System;
using Handelabra.AeonsEnd.Engine.Model.Definitions;

namespace Handelabra.AeonsEnd.Engine.Model
{
    /// <summary>
    /// A card of the turn order deck. Drawing it decides whose turn is next.
    /// </summary>
    [Serializable]
    public class TurnOrderCard : Card
    {
        public TurnOrder TurnOrder { get; private set; }

        /// <summary>
        /// The turn taker whose turn this card starts. Null for a Wild card until the mages choose.
        /// </summary>
        public TurnTaker AssociatedTurnTaker { get; private set; }

        /// <summary>
        /// Turn order cards have no definition, so every definition-backed Card property throws.
        /// </summary>
        public override CardDefinition CardDefinition => null;

        public override string Title => TurnOrder.ToString();

        /// <summary>
        /// The turn taker is kept apart from OwnerTurnTaker, so the card never joins a turn
        /// taker's OwnedCards.
        /// </summary>
        public TurnOrderCard(TurnOrder turnOrder, TurnTaker turnTaker, Location deck, Location discard)
            : base(CardType.TurnOrder, null, deck, discard)
        {
            Identifier = turnOrder.ToString();
            TurnOrder = turnOrder;
            AssociatedTurnTaker = turnTaker;
        }

        /// <summary>
        /// Null clears the association.
        /// </summary>
        public void SetAssociatedTurnTaker(TurnTaker turnTaker)
        {
            AssociatedTurnTaker = turnTaker;
        }
    }
}
