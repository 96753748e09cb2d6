using System;

namespace Assets.scripts.Kernel.Common
{
    /// <summary>
    /// Something that loads in the background and tells its listeners when it is done, whether it
    /// worked or not.
    /// </summary>
    public abstract class AsyncLoadable
    {
        public event EventHandler<LoadedEventArgs> Loaded;

        protected virtual void OnLoaded(bool isSuccess)
        {
            var loaded = Loaded;
            if (loaded != null)
            {
                loaded(this, new LoadedEventArgs(isSuccess));
            }
        }
    }

    public class LoadedEventArgs : EventArgs
    {
        public LoadedEventArgs(bool isSuccess)
        {
            IsSuccess = isSuccess;
        }

        public bool IsSuccess { get; private set; }
    }
}
