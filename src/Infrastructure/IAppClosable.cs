using System;

using Atheros.Toolkit;

namespace Wcct.Infrastructure
{
    /// <summary>
    /// The service that closes the application; Disposing is raised as the application's
    /// services are torn down.
    /// </summary>
    public interface IAppClosable : IClosable
    {
        event EventHandler Disposing;
    }
}
