namespace Assets.scripts.Kernel.Configurations
{
    /// <summary>
    /// One setting of the game that the puzzle service gives, as text under a group and a key.
    /// </summary>
    public class Configuration
    {
        public Configuration(string group, string key, string value)
        {
            Group = group;
            Key = key;
            Value = value;
        }

        public string Group { get; private set; }

        public string Key { get; private set; }

        public string Value { get; private set; }
    }
}
