using System;

namespace Handelabra.AeonsEnd.Engine.Model
{
    /// <summary>
    /// A model that can have life and take damage: Gravehold, nemesis-specific targets, and the
    /// base of cards and turn takers. Only a model with both Life and MaxLife counts as a target.
    /// </summary>
    [Serializable]
    public class DamageTarget : BaseModel
    {
        private string _title;

        /// <summary>
        /// Current life. Null when the model has no life, e.g. an exhausted mage.
        /// </summary>
        public int? Life { get; private set; }

        public int? MaxLife { get; private set; }

        /// <summary>
        /// The title given by SetTitle; subclasses with a definition override this.
        /// </summary>
        public override string Title
        {
            get { return _title; }
        }

        public DamageTarget()
        {
        }

        public void SetLife(int? life)
        {
            Life = life;
        }

        /// <summary>
        /// Null clears max life. Current life is not changed.
        /// </summary>
        public void SetMaxLife(int? maxLife)
        {
            MaxLife = maxLife;
        }

        public void SetIdentifier(string identifier)
        {
            Identifier = identifier;
        }

        public void SetTitle(string title)
        {
            _title = title;
        }
    }
}
