/*
 * Stand-in for Pritebex.Net, the library over the Windows WLAN adapter and setup-device APIs.
 * Those reach a device, which this stand-in does not: it finds no adapter and no device.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Pritebex.Net
{
    public interface IWlanAdapter
    {
        Guid Id { get; }
    }

    public sealed class WlanAdapterManager : IDisposable
    {
        public IEnumerable<IWlanAdapter> Adapters
        {
            get { return Enumerable.Empty<IWlanAdapter>(); }
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Numbered as the SetupAPI DIGCF flags.
    /// </summary>
    [Flags]
    public enum SetupDeviceInformationSetFilterType
    {
        Present = 0x2,
        AllClasses = 0x4
    }

    public interface ISetupDeviceInformation
    {
        string DriverKey { get; }

        string ServiceName { get; }
    }

    public sealed class SetupDeviceInformationSet : IEnumerable<ISetupDeviceInformation>, IDisposable
    {
        public SetupDeviceInformationSet(Guid classGuid, string enumerator, SetupDeviceInformationSetFilterType filter)
        {
        }

        public IEnumerator<ISetupDeviceInformation> GetEnumerator()
        {
            return Enumerable.Empty<ISetupDeviceInformation>().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Dispose()
        {
        }
    }

    public sealed class NetworkDeviceInformation
    {
        public NetworkDeviceInformation(string driverKey)
        {
        }

        public Guid CfgInstanceId { get; private set; }
    }

    public sealed class ServiceInformation
    {
        public ServiceInformation(string serviceName)
        {
        }

        public string ImagePath { get; private set; }
    }
}
