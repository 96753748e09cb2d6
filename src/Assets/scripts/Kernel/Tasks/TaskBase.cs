/*
 * Common lifecycle for tasks that produce a TResult. A run goes through Prepare and then either a
 * synchronous body or a coroutine body, and subclasses report progress through the Signal methods,
 * which raise the public events. Errors raise Error and then pass through ProcessError to Report,
 * which sends them to ErrorLogger only when online and when they are not connection failures.
 * Warnings raise Warned and are then shown through AppNotification.
 */
using System;
using Assets.scripts.Kernel.Common;
using Assets.scripts.Kernel.Networks;
using UnityEngine;

namespace Assets.scripts.Kernel.Tasks
{
    public abstract class TaskBase<TResult> : ITask
    {
        protected TaskBase()
        {
        }


        public TaskExecutionType ExecutionType { get; set; }

        /// <summary>
        ///     Gets the result of current task. If the task not completed, this may be the default value.
        /// </summary>
        /// <value>The result.</value>
        public TResult Result { get; protected set; }


        public event EventHandler Started;


        public event EventHandler Ended;


        public event EventHandler<TaskWarnEventArgs> Warned;


        public event EventHandler<TaskErrorEventArgs> Error;


        /// <summary>
        /// Does nothing when Prepare returns false. An exception from the body becomes an error
        /// signal instead of propagating.
        /// </summary>
        public virtual void Execute()
        {
            if (Prepare())
                try
                {
                    ExecuteInternal();
                }
                catch (Exception exception)
                {
                    SignalError(exception);
                }
        }


        /// <summary>
        /// Returns null when Prepare fails or starting throws. Only exceptions raised while the
        /// coroutine is being started reach this catch; ones thrown after the iterator's first
        /// yield happen later, outside this call.
        /// </summary>
        public virtual Coroutine ExecuteCoroutine(JigsawBehaviour behaviour)
        {
            if (Prepare())
                try
                {
                    return ExecuteCoroutineInternal(behaviour);
                }
                catch (Exception exception)
                {
                    SignalError(exception);
                    return null;
                }
            return null;
        }


        protected virtual void SignalStart()
        {
            if (Started != null)
                Started(this, EventArgs.Empty);
        }


        protected virtual void SignalEnd()
        {
            if (Ended != null)
                Ended(this, EventArgs.Empty);
        }


        /// <summary>
        /// Listeners are notified before ProcessError runs, so an override of ProcessError cannot
        /// stop the event.
        /// </summary>
        protected virtual void SignalError(Exception error)
        {
            if (Error != null)
                Error(this, new TaskErrorEventArgs(error));

            ProcessError(error);
        }


        protected virtual void SignalWarning(Exception warning)
        {
            if (Warned != null)
                Warned(this, new TaskWarnEventArgs(warning));

            ProcessWarning(warning);
        }


        protected abstract bool Prepare();


        protected abstract void ExecuteInternal();


        protected abstract Coroutine ExecuteCoroutineInternal(JigsawBehaviour behaviour);


        protected virtual void ProcessError(Exception error)
        {
            Report(error);
        }


        protected virtual void ProcessWarning(Exception warning)
        {
            AppNotification.Current.Warn(this, warning);
        }


        protected virtual void Report(Exception exception)
        {
            // All three conditions must hold. For example, a FailedInternetConnectionException
            // raised while online is not reported.
            if (NetworkAdapter.CheckInternetConnection()
                && !(exception is NoInternetConnectionException)
                && !(exception is FailedInternetConnectionException))
                ErrorLogger.ReportError(exception);
        }
    }
}
