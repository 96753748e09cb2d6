using System;

namespace Assets.scripts.Kernel.Common
{
    /// <summary>
    /// Shows each notification to the player in a native Android message box.
    /// </summary>
    public class AndroidNotification : AppNotification
    {
        public override void Warn(object sender, Exception warning)
        {
            AndroidMessage.Create("Warning", warning.Message);
        }

        public override void Error(object sender, Exception error)
        {
            AndroidMessage.Create("Error", error.Message);
        }

        public override void Info(object sender, string message)
        {
            AndroidMessage.Create("Info", message);
        }
    }
}
