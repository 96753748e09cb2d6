using System;
using System.Linq;
using Assets.scripts.Kernel.Common;

namespace Assets.scripts.Kernel.Configurations
{
    /// <summary>
    /// Holds the loaded configurations and reads typed values from them; a missing value reaches
    /// the parser as null.
    /// </summary>
    public class ConfigurationsManager : AsyncLoadable
    {
        private static ConfigurationsManager _current;

        private Configuration[] _configurations = new Configuration[0];

        private ConfigurationsManager()
        {
        }

        public static ConfigurationsManager Current
        {
            get { return _current ?? (_current = new ConfigurationsManager()); }
        }

        public void Load(Configuration[] configurations)
        {
            _configurations = configurations ?? new Configuration[0];
            OnLoaded(configurations != null);
        }

        public T GetValue<T>(string group, string key, Func<string, T> parser)
        {
            var configuration = _configurations.FirstOrDefault(c => c.Group == group && c.Key == key);
            return parser(configuration == null ? null : configuration.Value);
        }

        /// <summary>
        /// "StartView, DetailView" gives both names, each as written between the commas.
        /// </summary>
        public static string[] CommaStringArrayParser(string value)
        {
            return string.IsNullOrEmpty(value) ? new string[0] : value.Split(',');
        }

        public static int? IntegerParse(string value)
        {
            int result;
            return int.TryParse(value, out result) ? result : (int?)null;
        }
    }
}
