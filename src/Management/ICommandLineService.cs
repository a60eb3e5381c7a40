using System.ServiceModel;

namespace Wcct.Management
{
    /// <summary>
    /// Takes command-line arguments; with Run, arguments can be passed to an instance that is
    /// already running.
    /// </summary>
    public interface ICommandLineService
    {
        /// <summary>
        /// Server Run/Start at Wcct.exe bin/ directory.
        /// </summary>
        void Run();

        /// <summary>
        /// Command line parameter for Wcct.exe.
        /// </summary>
        void ProcessCommandLine(string[] arguments);
    }
}
