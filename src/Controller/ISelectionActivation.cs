/*
 * Exposes a pending choice: how many options it has, whether one was picked, an optional amount,
 * and selection by index.
 */
namespace Handelabra.AeonsEnd.Engine.Controller
{
    public interface ISelectionActivation
    {
        int NumberOfChoices { get; }

        bool HasSelectionBeenMade { get; }

        int? Amount { get; }

        void GiveInfo(int selectByIndex);
    }
}
