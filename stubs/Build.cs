/*
 * Stand-in for the maker's application framework (Atheros.Toolkit), written from Wcct's calls:
 * build times read from the PE header, and pack URIs of an assembly's resources.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace Atheros.Toolkit
{
    public static class Build
    {
        /// <summary>
        /// Reads the link time that the file's PE header records (seconds since 1970, UTC) and
        /// gives it in local time. Throws when the file can't be read.
        /// </summary>
        public static DateTime GetBuildTimeFromFile(string path)
        {
            byte[] header = new byte[4096];
            using (FileStream stream = File.OpenRead(path))
            {
                stream.Read(header, 0, header.Length);
            }

            int peHeaderOffset = BitConverter.ToInt32(header, 0x3C);
            uint secondsSince1970 = BitConverter.ToUInt32(header, peHeaderOffset + 8);
            return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(secondsSince1970).ToLocalTime();
        }
    }

    public static class AssemblyExtensions
    {
        public static DateTime GetBuildTime(this Assembly assembly)
        {
            return Build.GetBuildTimeFromFile(assembly.Location);
        }

        /// <summary>
        /// For example, "Resources/a.xaml" in assembly Foo gives
        /// "pack://application:,,,/Foo;component/Resources/a.xaml".
        /// </summary>
        public static Uri GetFullPackUri(this Assembly assembly, string relativeUri)
        {
            string uri = string.Format(CultureInfo.InvariantCulture, "pack://application:,,,/{0};component/{1}", assembly.GetName().Name, relativeUri);
            return new Uri(uri, UriKind.Absolute);
        }
    }
}
