/*
 * Event arguments carrying the list of data change notifications, stored exactly as passed to the
 * constructor.
 */
using System;
using System.Collections.Generic;

namespace Solmera.Dalnoren.Framework
{
    public class DataChangedEventArgs : EventArgs
    {
        public DataChangedEventArgs(List<DataChangeNotification> notifications)
        {
            Notifications = notifications;
        }
        public List<DataChangeNotification> Notifications { get; }
    }
}
