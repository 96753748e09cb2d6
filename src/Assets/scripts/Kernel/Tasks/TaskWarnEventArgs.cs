/*
 * Wraps the exception a task reports as a warning, such as NoInternetConnectionException; the
 * constructor sets it once and it is read-only afterwards.
 */
using System;

namespace Assets.scripts.Kernel.Tasks
{
    public class TaskWarnEventArgs: EventArgs
    {
        #region Fields

        public TaskWarnEventArgs(Exception warning)
        {
            Warning = warning;
        }

        #endregion

        #region Properties

        public Exception Warning { get; private set; }

        #endregion
    }
}
