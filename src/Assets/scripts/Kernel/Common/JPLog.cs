namespace Assets.scripts.Kernel.Common
{
    /// <summary>
    /// The game's log, written to the engine's console.
    /// </summary>
    public static class JPLog
    {
        public static void Debug(string message)
        {
            UnityEngine.Debug.Log(message);
        }

        public static void Error(string message)
        {
            UnityEngine.Debug.LogError(message);
        }
    }
}
