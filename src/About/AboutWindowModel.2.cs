/*
 * Supplies the display strings for the About window: the version and build date of the entry
 * assembly, and the version and build date of two files whose paths are read from Settings. The
 * four file-based properties go through GetFileVersion and GetFileBuildDate. When the process runs
 * under WOW64, those helpers get a redirection object from Wow before reading the file and dispose
 * it in a finally block. Each helper logs any exception and returns null instead of throwing.
 * Every property is recomputed on each read; nothing is cached.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Diagnostics;
using System.IO;

using Atheros.Toolkit;

using Wcct.Infrastructure;

namespace Wcct.About
{
    /// <summary>
    /// View model for <see cref="AboutWindow"/>.
    /// </summary>
    public class AboutWindowModel
    {
        /// <summary>
        /// Gets the application version.
        /// </summary>
        public string SoftwareVersion
        {
            get
            {
                // Show the product version in about window.
                Assembly currentAssembly = Assembly.GetEntryAssembly();
                return currentAssembly.GetName().Version.ToString();
            }
        }

        /// <summary>
        /// Gets the date when the application was built.
        /// </summary>
        public string SoftwareDate
        {
            get
            {
                // Show the build date in about window.
                Assembly currentAssembly = Assembly.GetEntryAssembly();
                // ToShortDateString follows the current culture, so the same build date can read
                // differently on another locale.
                return currentAssembly.GetBuildTime().ToShortDateString();
            }
        }

        /// <summary>
        /// Gets the version of driver.
        /// </summary>
        public string DriverVersion
        {
            // Null when the file can't be read, because GetFileVersion logs the error and returns
            // null.
            get { return GetFileVersion(Settings.DriverPath); }
        }

        /// <summary>
        /// Gets the build date of driver.
        /// </summary>
        public string DriverDate
        {
            get { return GetFileBuildDate(Settings.DriverPath); }
        }

        /// <summary>
        /// Gets the version of supplicant executable.
        /// </summary>
        public string SupplicantVersion
        {
            get { return GetFileVersion(Settings.SupplicantPath); }
        }

        /// <summary>
        /// Gets the date when supplicant was built.
        /// </summary>
        public string SupplicantDate
        {
            get { return GetFileBuildDate(Settings.SupplicantPath); }
        }

        public string ApplicationBuildTime
        {
            get
            {
                Assembly current = Assembly.GetEntryAssembly();
                // Yields the same value as SoftwareDate.
                return current.GetBuildTime().ToShortDateString();
            }
        }

        public static string GetFileVersion(string path)
        {
            string version = null;

            IDisposable disableFsRedirection = null;

            // The redirection object is only requested for a WOW64 process, so
            // disableFsRedirection stays null otherwise and the finally block skips it.
            if (Wow.IsCurrentProcessWow64)
            {
                disableFsRedirection = Wow.DisableWow64FSRedirection();
            }

            try
            {
                FileVersionInfo info = FileVersionInfo.GetVersionInfo(path);
                version = string.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}.{3}", info.FileMajorPart, info.FileMinorPart, info.FileBuildPart, info.FilePrivatePart);
            }
            catch (Exception ex)
            {
                // A null path is logged as an empty string.
                Logging.Error("AboutWindowModel - Get version failed: File = {0}, Error = {1}", path ?? string.Empty, ex);
            }
            finally
            {
                // Disposing in finally releases the redirection object whether the read succeeded
                // or threw.
                if (disableFsRedirection != null)
                {
                    disableFsRedirection.Dispose();
                }
            }

            return version;
        }        

        public static string GetFileBuildDate(string path)
        {
            string buildDateString = null;

            IDisposable disableFsRedirection = null;

            if (Wow.IsCurrentProcessWow64)
            {
                disableFsRedirection = Wow.DisableWow64FSRedirection();
            }

            try
            {
                // Any failure, including a missing file, leaves buildDateString null.
                buildDateString = Build.GetBuildTimeFromFile(path).ToShortDateString();
            }
            catch (Exception ex)
            {
                Logging.Error("AboutWindowModel - Get build date failed: File = {0}, Error = {1}", path ?? string.Empty, ex);
            }
            finally
            {
                if (disableFsRedirection != null)
                {
                    disableFsRedirection.Dispose();
                }
            }

            return buildDateString;
        }
    }
}
