using System;

namespace Assets.scripts.Kernel.Common
{
    /// <summary>
    /// Reports unexpected exceptions to the log.
    /// </summary>
    public static class ErrorLogger
    {
        public static void ReportError(Exception exception)
        {
            UnityEngine.Debug.LogException(exception);
        }
    }
}
