using System;
using Wcct.Infrastructure;
using Wcct.Tray;

namespace Wcct.Services
{
    /// <summary>
    /// Application 层的 TrayViewModel 对应的数据提供者。
    /// </summary>
    public interface ITrayDataProvider
    {
        /// <summary>
        /// Balloon tip increasing or decreasing in a tray.
        /// </summary>
        event EventHandler<BalloonTipChangedEventArgs> BalloonTipChanged;

        /// <summary>
        /// Global activity status.
        /// <remarks>Like "Connecting", "Doing wps", future could be other status which you wonder, are just the same.</remarks>
        /// </summary>
        ISpecializedObservableCollection<Object> Activities { get; }

        /// <summary>
        /// Global indications.
        /// <remarks>Indications one by one.</remarks>
        /// </summary>
        ISpecializedObservableCollection<Indication> Indications { get; }
    }
}
