/*
 * Declares a delegate pairing a sender with System.ComponentModel's RunWorkerCompletedEventArgs.
 */
using System.ComponentModel;

namespace Assets.scripts.Kernel.Common
{
    public delegate void RunWorkerCompletedEventHandler(object sender, RunWorkerCompletedEventArgs e);
}
