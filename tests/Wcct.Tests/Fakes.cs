using System;
using System.Collections.Generic;
using System.Configuration;
using System.Reflection;

using Atheros.Toolkit.Logging;
using Atheros.Toolkit.Navigability;
using Xunit;

// The tests share the program's static service registry and app settings.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Wcct.Tests
{
    /// <summary>
    /// Keeps each message as "Category: message".
    /// </summary>
    internal sealed class RecordingLogger : ILogger
    {
        public readonly List<string> Messages = new List<string>();

        public void Log(string category, string message)
        {
            Messages.Add(category + ": " + message);
        }
    }

    /// <summary>
    /// Keeps each uri it is asked to navigate to.
    /// </summary>
    internal sealed class RecordingNavigationService : INavigationService
    {
        public readonly List<string> Uris = new List<string>();

        public event EventHandler<NavigationEventArgs> Navigating
        {
            add { }
            remove { }
        }

        public void SendOrPostNavigate(string uri)
        {
            Uris.Add(uri);
        }
    }

    internal static class AppSettings
    {
        /// <summary>
        /// Saves an appSetting to the running configuration file and reloads it; null empties it,
        /// which the program reads as missing.
        /// </summary>
        public static void Set(string name, string value)
        {
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            config.AppSettings.Settings.Remove(name);
            config.AppSettings.Settings.Add(name, value ?? string.Empty);
            config.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection("appSettings");

            // Mono keeps the configuration it read first whatever RefreshSection says.
            object configSystem = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            FieldInfo cached = configSystem.GetType().GetField("cfg", BindingFlags.Instance | BindingFlags.NonPublic);
            if (cached != null)
            {
                cached.SetValue(configSystem, null);
            }
        }
    }
}
