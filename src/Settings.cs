/*
 * Holds application-wide constants and settings: typed app-config values with fallbacks, folder
 * and file paths built from the executing assembly's folder or the per-user local application data
 * folder, the image path of the driver serving the first WLAN adapter, and the main window's saved
 * bounds and state in per-user configuration. Each getter reads its source again on every call,
 * with nothing cached.
 */
using System;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Windows;

using Atheros.Toolkit;
using Atheros.Toolkit.Win32;
using Pritebex.Net;
using Microsoft.Win32;
using Wcct.Infrastructure;

namespace Wcct
{
    /// <summary>
    /// Contains some types of global variables or constants shared by all Pritebex WCCT
    /// </summary>
    public static class Settings
    {
        public const string CompanyName = "Pritebex";
        public const string AppName = "WiFiConnectivityConfigurationTool";
        public const string OsVersionKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion";
        public const string NavigatorPageUri = "/RootContent/Go/NavigatorPage";

        #region Application Configuration

        /// <summary>
        /// Gets the caller specified culture from configuration file.
        /// </summary>
        public static string CultureName
        {
            get
            {
                // Lookup order: the app config "Culture" setting first, then the current user's
                // registry value; AppGet yields an empty string when the setting is missing or
                // empty.
                string culture = AppGet("Culture", string.Empty);
                if (string.IsNullOrEmpty(culture))
                {
                    try
                    {
                        Logging.Info("Not found the 'Culture' setting from application config file.");
                        Logging.Info("Try to find the 'Culture' setting from registry.");
                        // GetValue returns null when the key is absent, and the as-cast gives null
                        // for a non-string value, so culture can become null here.
                        culture = Microsoft.Win32.Registry.GetValue(@"HKEY_CURRENT_USER\Software\Pritebex", "Culture", string.Empty) as string;
                        if (string.IsNullOrEmpty(culture))
                        {
                            Logging.Info(@"Not found a valid 'Culture' setting from registry key 'HKEY_CURRENT_USER\Software\Pritebex'");
                        }
                        else
                        {
                            Logging.Info(@"Found 'Culture' setting from registry key 'HKEY_CURRENT_USER\Software\Pritebex': {0}", culture);
                        }
                    }
                    catch (Exception e)
                    {
                        // Any registry exception is logged and culture keeps the empty string from
                        // AppGet.
                        Logging.Info(@"Unable to found the 'Culture' setting from registry key 'HKEY_CURRENT_USER\Software\Pritebex': {0}", e);
                    }
                }
                else
                {
                    Logging.Info("Found the 'Culture' setting from application config file: {0}.", culture);
                }
                // The result may be null or empty, meaning no culture was configured.
                return culture;
            }
        }


        public static string AppFolder
        {
            get
            {
                // Location is the executing assembly's file, so this is the folder it was loaded
                // from.
                string appExeFile = System.Reflection.Assembly.GetExecutingAssembly().Location;
                return Path.GetDirectoryName(appExeFile);
            }
        }

        /// <summary>
        /// This is a per-user folder:
        /// LocalApplicationData\Pritebex\WiFiConnectivityConfigurationTool. Nothing here creates it.
        /// </summary>
        public static string AppDataFolder
        {
            get
            {
                string appDataDirectory = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                string appDataCompanyDirectory = Path.Combine(appDataDirectory, CompanyName);
                return Path.Combine(appDataCompanyDirectory, AppName);
            }
        }

        public static string ModuleCatalogXmlPath
        {
            get
            {
                // Example: the default "ModulesCatalog.xml" resolves to
                // AppFolder\ModulesCatalog.xml, while a rooted value such as C:\cfg\mods.xml is
                // returned unchanged.
                string moduleCatalogXmlPath = AppGet("ModulesCatalog", @"ModulesCatalog.xml");
                if (Path.IsPathRooted(moduleCatalogXmlPath))
                {
                    return moduleCatalogXmlPath;
                }
                return Path.Combine(AppFolder, moduleCatalogXmlPath);
            }
        }

        public static string FileLoggerPath
        {
            get
            {
                // Both log paths, Wcct.log here and WcctLast.log below, sit in AppDataFolder,
                // which may not exist yet.
                return Path.Combine(AppDataFolder, "Wcct.log");
            }
        }

        public static string FileLoggerOldPath
        {
            get
            {
                return Path.Combine(AppDataFolder, "WcctLast.log");
            }
        }

        public static string DriverPath
        {
            get
            {
                // Only the first adapter reported by the manager is matched; with none, the getter
                // returns null. The using block disposes the manager even on the early return.
                using (WlanAdapterManager adapterManager = new WlanAdapterManager())
                {
                    IWlanAdapter adapter = adapterManager.Adapters.FirstOrDefault();

                    if (adapter != null)
                    {
                        // 4d36e972-e325-11ce-bfc1-08002be10318
                        Guid netAdapterClassGuid = new Guid(0x4d36e972, 0xe325, 0x11ce, 0xbf, 0xc1, 0x08, 0x00, 0x2b, 0xe1, 0x03, 0x18);
                        // Enumerates device information for the class GUID above with the Present
                        // and AllClasses filter flags.
                        using (SetupDeviceInformationSet deviceInfoSet = new SetupDeviceInformationSet(
                            netAdapterClassGuid,
                            null, SetupDeviceInformationSetFilterType.Present | SetupDeviceInformationSetFilterType.AllClasses))
                        {
                            foreach (ISetupDeviceInformation deviceInfo in deviceInfoSet)
                            {
                                // Devices without a driver key are skipped, since
                                // NetworkDeviceInformation is built from that key.
                                if (!string.IsNullOrEmpty(deviceInfo.DriverKey))
                                {
                                    try
                                    {

                                        NetworkDeviceInformation networkDeviceInfo = new NetworkDeviceInformation(deviceInfo.DriverKey);
                                        // A device matches when the configuration instance ID read
                                        // from its driver key equals the adapter's Id; the first
                                        // match ends the search with its service's image path.
                                        if (networkDeviceInfo.CfgInstanceId == adapter.Id)
                                        {
                                            ServiceInformation serviceInfo = new ServiceInformation(deviceInfo.ServiceName);
                                            return serviceInfo.ImagePath;
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        // A failure on one device is logged and the loop moves on
                                        // to the next device.
                                        Logging.Error("Get driver path failed with error: {0}", e);
                                    }
                                }
                            }
                        }
                    }
                }
                // Null means no adapter, no matching device, or every matching attempt failed.
                return null;
            }
        }

        public static string SupplicantPath
        {
            get
            {
                // Fixed path relative to AppFolder; whether the file exists is not checked.
                return Path.Combine(AppFolder, @"DirectConnect\DCWpaSupplicant.exe");
            }
        }

        /// <summary>
        /// Reads an appSettings entry and converts it with Convert.ChangeType; a missing or empty
        /// entry returns fallback, and a failed conversion is logged before returning fallback.
        /// Example: AppGet("Port", 80) with value "abc" logs a FormatException and returns 80.
        /// </summary>
        public static T AppGet<T>(string name, T fallback)
        {
            try
            {
                string result = ConfigurationManager.AppSettings.Get(name);
                if (!string.IsNullOrEmpty(result))
                {
                    return (T)Convert.ChangeType(result, typeof(T));
                }
            }
            catch (Exception e)
            {
                Logging.Error("Unable to get application setting {0}: {1}", name, e);
            }
            return fallback;
        }

        #endregion

        #region User Settings

        private const string MAIN_WINDOW_BOUNDS = "MainWindowBounds";
        public static Rect? UserMainWindowBounds
        {
            get
            {
                // An empty stored string means no bounds were saved.
                string bounds = Infrastructure.ConfigurationSettings.Default
                    .GetValueByKey(MAIN_WINDOW_BOUNDS, string.Empty);

                if (string.IsNullOrEmpty(bounds))
                {
                    return null;
                }
                // Rect.Parse reads the invariant-culture form the setter writes, such as
                // "10,20,800,600".
                return Rect.Parse(bounds);
            }
            set
            {
                // Null is stored as an empty string, which the getter reads back as null.
                string stringBounds = !value.HasValue ?
                    string.Empty :
                    value.Value.ToString(CultureInfo.InvariantCulture);

                Infrastructure.ConfigurationSettings.Default
                    .SetValueByKey(MAIN_WINDOW_BOUNDS, stringBounds);
            }
        }

        private const string USER_MAIN_WINDOW_STATE = "UserMainWindowState";
        public static WindowState UserMainWindowState
        {
            get
            {
                // Stored as the enum's integer value, with Normal when nothing is saved.
                return (WindowState)Infrastructure.ConfigurationSettings.Default
                    .GetValueByKey(USER_MAIN_WINDOW_STATE, (int)WindowState.Normal) ;
            }
            set
            {
                Infrastructure.ConfigurationSettings.Default
                    .SetValueByKey(USER_MAIN_WINDOW_STATE, (int)value);
            }
        }
        #endregion
    }
}
