/*
 * Supplies the version and date strings shown in the about window. The application's values come
 * from the entry assembly, and the driver's and supplicant's come from files at paths held in
 * Settings. The two static helpers read a file's version resource or build time. For a 32-bit
 * process on a 64-bit OS they turn off WOW64 file-system redirection first, so system paths reach
 * the real 64-bit files, and turn it back on afterwards. Any failure is logged and returns null
 * rather than an exception.
 */
using System;
using System.Reflection;
using System.Globalization;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace Wcct.About
{
    using Atheros.Toolkit;
    using Wcct.Infrastructure;

    public class AboutWindowModel
    {
        public string SoftwareVersion
        {
            get
            {
                var entryAssembly = Assembly.GetEntryAssembly();
                return entryAssembly.GetName().Version.ToString();
            }
        }

        public string SoftwareDate
        {
            get
            {
                var entryAssembly = Assembly.GetEntryAssembly();
                // The build time is rendered as a short date in the current thread culture, so its
                // layout changes with the culture the resource loader applies.
                return entryAssembly.GetBuildTime().ToShortDateString();
            }
        }

        public string DriverVersion
        {
            get { return GetFileVersion(Settings.DriverPath); }
        }

        public string DriverDate
        {
            get { return GetFileBuildDate(Settings.DriverPath); }
        }

        public string SupplicantVersion
        {
            get { return GetFileVersion(Settings.SupplicantPath); }
        }

        public string SupplicantDate
        {
            get { return GetFileBuildDate(Settings.SupplicantPath); }
        }

        public string ApplicationBuildTime
        {
            get
            {
                var entryAssembly = Assembly.GetEntryAssembly();
                // Computes the same value as SoftwareDate.
                return entryAssembly.GetBuildTime().ToShortDateString();
            }
        }

        [SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands")]
        public static string GetFileVersion(string path)
        {
            string result = null;
            IDisposable redirection = null;
            // Redirection is changed only when a 32-bit process runs on a 64-bit OS, where
            // file-system paths would otherwise be silently redirected. In every other case
            // redirection stays null and the finally block does nothing.
            if (!Environment.Is64BitProcess && Environment.Is64BitOperatingSystem)
            {
                redirection = Wow.DisableWow64FSRedirection();
            }

            try
            {
                try
                {
                    var versionInfo = FileVersionInfo.GetVersionInfo(path);
                    result = string.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}.{3}",
                        versionInfo.FileMajorPart, versionInfo.FileMinorPart, versionInfo.FileBuildPart, versionInfo.FilePrivatePart);
                }
                catch (Exception ex)
                {
                    Logging.Error("AboutWindowModel - Get version failed: File = {0}, Error = {1}", path ?? string.Empty, ex);
                }
            }
            finally
            {
                // Runs after the inner catch has already swallowed any error, so redirection is
                // restored on both the success and the failure path.
                if (redirection != null)
                {
                    redirection.Dispose();
                }
            }

            return result;
        }

        public static string GetFileBuildDate(string path)
        {
            string result = null;
            IDisposable redirection = null;
            if (!Environment.Is64BitProcess && Environment.Is64BitOperatingSystem)
            {
                redirection = Wow.DisableWow64FSRedirection();
            }

            try
            {
                try
                {
                    // A null or missing path ends up in the catch below, is logged with an empty
                    // name for null, and returns null.
                    result = Build.GetBuildTimeFromFile(path).ToShortDateString();
                }
                catch (Exception ex)
                {
                    Logging.Error("AboutWindowModel - Get build date failed: File = {0}, Error = {1}", path ?? string.Empty, ex);
                }
            }
            finally
            {
                if (redirection != null)
                {
                    redirection.Dispose();
                }
            }

            return result;
        }
    }
}
