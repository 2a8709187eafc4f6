/*
 * Bundles a description, a coroutine factory and optional criteria into a controller with no
 * model. Its title is its description, and the criteria default to null when none is given.
 */
using System;
using System.Collections;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class Effect : BaseController
    {
        public override Model.BaseModel BaseModel { get { return null; } }
        public override string Title { get { return Description; } }

        public string Description { get; private set; }
        public Func<IEnumerator> Method { get; private set; }
        public Func<bool> Criteria { get; private set; }

        public Effect(GameController gameController, string description, Func<IEnumerator> method, Func<bool> criteria = null) : base(gameController)
        {
            this.Description = description;
            this.Method = method;
            this.Criteria = criteria;
        }
    }
}
