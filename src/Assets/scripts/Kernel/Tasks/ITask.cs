/*
 * Task contract: start, end, warning and error events, a synchronous Execute and a coroutine
 * variant run on a JigsawBehaviour.
 */
using System;
using UnityEngine;
using Assets.scripts.Kernel.Common;

namespace Assets.scripts.Kernel.Tasks
{
    public interface ITask
    {
        event EventHandler Started;
        event EventHandler Ended;
        event EventHandler<TaskWarnEventArgs> Warned;
        event EventHandler<TaskErrorEventArgs> Error;

        void Execute();
        Coroutine ExecuteCoroutine(JigsawBehaviour behaviour);
    }
}
