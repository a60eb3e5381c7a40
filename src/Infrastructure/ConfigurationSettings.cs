using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Wcct.Infrastructure
{
    /// <summary>
    /// Per-user values kept in User.config under the folder given, so they survive a restart.
    /// Values are written in the invariant culture.
    /// </summary>
    public sealed class ConfigurationSettings
    {
        private static readonly ConfigurationSettings _default = new ConfigurationSettings(Settings.AppDataFolder);
        private readonly string _filePath;
        private readonly Dictionary<string, string> _values = new Dictionary<string, string>();

        public ConfigurationSettings(string folder)
        {
            _filePath = Path.Combine(folder, "User.config");
            if (File.Exists(_filePath))
            {
                foreach (XElement setting in XDocument.Load(_filePath).Root.Elements("add"))
                {
                    _values[(string)setting.Attribute("key")] = (string)setting.Attribute("value");
                }
            }
        }

        /// <summary>
        /// The current user's settings of the application.
        /// </summary>
        public static ConfigurationSettings Default
        {
            get { return _default; }
        }

        /// <summary>
        /// Gives the value stored under key, or fallback when none is.
        /// </summary>
        public T GetValueByKey<T>(string key, T fallback)
        {
            string value;
            if (!_values.TryGetValue(key, out value))
            {
                return fallback;
            }
            return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Stores the value under key and saves the file at once.
        /// </summary>
        public void SetValueByKey<T>(string key, T value)
        {
            _values[key] = Convert.ToString(value, CultureInfo.InvariantCulture);
            Directory.CreateDirectory(Path.GetDirectoryName(_filePath));
            new XElement("settings", _values.Select(v => new XElement("add", new XAttribute("key", v.Key), new XAttribute("value", v.Value))))
                .Save(_filePath);
        }
    }
}
