/*
 * Describes anything that deals damage: its model, identifier and title, plus flags saying whether
 * it is a mage, a player card, the nemesis or a nemesis card.
 */
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public interface IDamageSource
    {
        BaseModel BaseModel { get; }

        string Identifier { get; }

        string Title { get; }

        bool IsMage { get; }

        bool IsPlayerCard { get; }

        bool IsNemesis { get; }

        bool IsNemesisCard { get; }
    }
}
