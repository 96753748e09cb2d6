/*
 * Declares a delegate pairing a sender with System.ComponentModel's DoWorkEventArgs.
 */
using System.ComponentModel;

namespace Assets.scripts.Kernel.Common
{
    public delegate void DoWorkEventHandler(object sender, DoWorkEventArgs e);
}
