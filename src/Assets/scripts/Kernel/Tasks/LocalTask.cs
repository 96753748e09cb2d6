/*
 * Base for tasks that run only as a coroutine on a JigsawBehaviour: Prepare always allows the run,
 * and the subclass's Do iterator is started directly.
 */
using System.Collections;
using Assets.scripts.Kernel.Common;
using UnityEngine;

namespace Assets.scripts.Kernel.Tasks
{
    public abstract class LocalTask<T> : TaskBase<T>
    {
        protected LocalTask()
        {
        }


        protected abstract IEnumerator Do();


        protected override bool Prepare()
        {
            return true;
        }


        /// <summary>
        /// No synchronous path exists. Through TaskBase.Execute, this exception is caught and
        /// passed to SignalError.
        /// </summary>
        protected override void ExecuteInternal()
        {
            throw new System.NotSupportedException();
        }


        protected override Coroutine ExecuteCoroutineInternal(JigsawBehaviour behaviour)
        {
            return behaviour.StartCoroutine(Do());
        }
    }
}
