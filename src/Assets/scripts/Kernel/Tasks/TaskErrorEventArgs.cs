/*
 * Wraps the exception a task reports as an error; the constructor sets it once and it is read-only
 * afterwards.
 */
using System;

namespace Assets.scripts.Kernel.Tasks
{
    public class TaskErrorEventArgs: EventArgs
    {
        #region Fields

        public TaskErrorEventArgs(Exception error)
        {
            Error = error;
        }

        #endregion

        #region Properties

        public Exception Error { get; private set; }

        #endregion
    }
}
