using System.Collections.Generic;

namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// Receives the changes of the monitored items of a subscription.
    /// </summary>
    public delegate void DataChangeCallback(SubscriptionId id, List<DataChangeNotification> changes);
}
