/*
 * Stand-in for the maker's application framework (Atheros.Toolkit), written from Wcct's calls:
 * the Win32 helpers for help files and WOW64 file-system redirection.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Atheros.Toolkit.Win32
{
    public static class Help
    {
        /// <summary>
        /// Opens the help file in the viewer the system associates with it. Disposing the handle
        /// closes that viewer; null when no new viewer process was started.
        /// </summary>
        public static IDisposable ShowHelp(IntPtr owner, string path)
        {
            Process viewer = Process.Start(path);
            return viewer == null ? null : new HelpWindowHandle(viewer);
        }

        private sealed class HelpWindowHandle : IDisposable
        {
            private readonly Process _viewer;

            public HelpWindowHandle(Process viewer)
            {
                _viewer = viewer;
            }

            public void Dispose()
            {
                if (!_viewer.HasExited)
                {
                    _viewer.CloseMainWindow();
                }
                _viewer.Dispose();
            }
        }
    }
}

namespace Atheros.Toolkit
{
    public static class Wow
    {
        /// <summary>
        /// Turns WOW64 file-system redirection off for the calling thread; disposing the result, on
        /// the same thread, turns it back on.
        /// </summary>
        public static IDisposable DisableWow64FSRedirection()
        {
            IntPtr oldValue;
            if (!Wow64DisableWow64FsRedirection(out oldValue))
            {
                throw new Win32Exception();
            }
            return new Redirection(oldValue);
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool Wow64DisableWow64FsRedirection(out IntPtr oldValue);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool Wow64RevertWow64FsRedirection(IntPtr oldValue);

        private sealed class Redirection : IDisposable
        {
            private readonly IntPtr _oldValue;

            public Redirection(IntPtr oldValue)
            {
                _oldValue = oldValue;
            }

            public void Dispose()
            {
                Wow64RevertWow64FsRedirection(_oldValue);
            }
        }
    }
}
