using System.Globalization;

using Atheros.Toolkit;
using Atheros.Toolkit.Logging;

namespace Wcct.Infrastructure
{
    /// <summary>
    /// Writes to the logger the bootstrapper registered; silent when logging is off. A message
    /// with args is their format, one without is written as it is.
    /// </summary>
    public static class Logging
    {
        public static void Info(string format, params object[] args)
        {
            Write("Info", format, args);
        }

        public static void Warn(string format, params object[] args)
        {
            Write("Warn", format, args);
        }

        public static void Error(string format, params object[] args)
        {
            Write("Error", format, args);
        }

        private static void Write(string category, string format, object[] args)
        {
            ILogger logger = ServiceLocator.GetInstance<ILogger>(null);
            if (logger != null)
            {
                logger.Log(category, args.Length == 0 ? format : string.Format(CultureInfo.CurrentCulture, format, args));
            }
        }
    }
}
