/*
 * Provides a base for tasks that run a network coroutine and turn a missing connection into a
 * warning plus a default result. Prepare passes when a connection exists or when AllowsOffline is
 * set. Subclasses implement Execute and call LoadFailed on failure, which stores GetDefaultResult
 * before signalling the error.
 */
using System;
using System.Collections;
using Assets.scripts.Kernel.Common;
using Assets.scripts.Kernel.Networks;
using UnityEngine;

namespace Assets.scripts.Kernel.Tasks
{
    public class NoInternetConnectionException : Exception
    {
        public NoInternetConnectionException()
            : base("There is no internet connection at the momnent.")
        {
        }
    }

    public abstract class InternetTask<T> : TaskBase<T>
    {
        protected abstract T GetDefaultResult();

        protected abstract IEnumerator Execute(JigsawBehaviour behaviour);

        #region Properties
        public string RequestGroup { get; set; }
        protected bool AllowsOffline { get; set; }
        #endregion

        protected override bool Prepare()
        {
            return HasInternetConnection() || AllowsOffline;
        }

        protected bool HasInternetConnection()
        {
            bool check = NetworkAdapter.CheckInternetConnection();

            // Result is set to the default before the warning, so a task allowed to run offline
            // still ends with a usable value.
            if (!check)
            {
                Result = GetDefaultResult();
                SignalWarning(new NoInternetConnectionException());
            }

            return check;
        }

        //The body to execute the task.
        protected override void ExecuteInternal()
        {
            // These tasks run only as coroutines through ExecuteCoroutineInternal; this
            // synchronous body throws.
            throw new NotSupportedException();
        }


        protected override Coroutine ExecuteCoroutineInternal(JigsawBehaviour behaviour)
        {
            return behaviour.StartCoroutine(Execute(behaviour));
        }

        protected override void SignalError(Exception error)
        {
            // Only an exception of exactly this type, not a subclass, whose text mentions an
            // unknown-host error is turned into a no-connection warning; every other error takes
            // the base path.
            if (error.GetType() == typeof(FailedInternetConnectionException))
            {
                string lowerError = error.ToString().ToLowerInvariant();
                if (lowerError.Contains("java.net.unknownhostexception"))
                {
                    SignalWarning(new NoInternetConnectionException());
                    return;
                }
            }

            base.SignalError(error);
        }

        protected virtual void LoadFailed(string error)
        {
            LoadFailed(new FailedInternetConnectionException(error, null));
        }

        /// <summary>
        /// As above, for an answer that came but could not be read.
        /// </summary>
        protected void LoadFailed(Exception error)
        {
            Result = GetDefaultResult();
            SignalError(error);
        }
    }
}
