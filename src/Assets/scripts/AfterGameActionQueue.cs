using System.Collections.Generic;
using Assets.scripts.Kernel.Common;

namespace Assets.scripts
{
    /// <summary>
    /// Actions that a finished game leaves for the Main scene to run once it is back.
    /// </summary>
    public class AfterGameActionQueue
    {
        private static AfterGameActionQueue _instance;

        private AfterGameActionQueue()
        {
            CrossActions = new Queue<ICrossAction>();
        }

        public static AfterGameActionQueue Instance
        {
            get { return _instance ?? (_instance = new AfterGameActionQueue()); }
        }

        public Queue<ICrossAction> CrossActions { get; private set; }

        public void AddAction(ICrossAction action)
        {
            CrossActions.Enqueue(action);
        }
    }
}
