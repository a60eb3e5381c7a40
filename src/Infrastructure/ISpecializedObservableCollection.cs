using System.Collections.Generic;
using System.Collections.Specialized;

namespace Wcct.Infrastructure
{
    /// <summary>
    /// A collection that tells of its changes.
    /// </summary>
    public interface ISpecializedObservableCollection<T> : ICollection<T>, INotifyCollectionChanged
    {
    }
}
