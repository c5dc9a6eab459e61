/*
 * Carries a parameter's new value with the time of the change; a null value throws
 * ArgumentNullException.
 */
using System;

namespace Solmera.Dalnoren.Framework
{
    public class ParameterValueChangedEventArgs : EventArgs
    {
        public ParameterValueChangedEventArgs(object newValue, DateTime timestamp)
        {
            NewValue = newValue ?? throw new ArgumentNullException("newValue");
            Timestamp = timestamp;
        }

        public object NewValue { get; }

        public DateTime Timestamp { get; }
    }
}
