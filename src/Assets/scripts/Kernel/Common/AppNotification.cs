/*
 * Supplies one shared notification sink through which callers report warnings, errors and info
 * messages; the first read of Current creates an AndroidNotification, and later reads return that
 * same instance.
 */
using System;

namespace Assets.scripts.Kernel.Common
{
    public abstract class AppNotification
    {
        private static AppNotification _current;

        public static AppNotification Current
        {
            get
            {
                if (_current == null)
                {
                   
                    _current = new AndroidNotification();
                }

                return _current;
            }
        }

        /// <summary>
        /// Each subclass decides how the three kinds of report are delivered.
        /// </summary>
        public abstract void Warn(object sender, Exception warning);

        public abstract void Error(object sender, Exception error);

        public abstract void Info(object sender, string message);
    }
}
