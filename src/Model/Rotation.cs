using System;

namespace Handelabra.AeonsEnd.Engine.Model
{
    /// <summary>
    /// The costs of a breach at one rotation. A null cost means the breach cannot be opened or
    /// focused at that rotation.
    /// </summary>
    [Serializable]
    public class Rotation
    {
        public int? OpenCost { get; private set; }

        public int? FocusCost { get; private set; }

        public Rotation(int? openCost, int? focusCost)
        {
            OpenCost = openCost;
            FocusCost = focusCost;
        }
    }
}
