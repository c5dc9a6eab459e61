using System;

namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// The value of a parameter as last read from or written to the device.
    /// </summary>
    public interface IParameterValue : IDisposable
    {
        /// <summary>
        /// Raised when the device value changes.
        /// </summary>
        event EventHandler<ParameterValueChangedEventArgs> DeviceValueChanged;

        /// <summary>
        /// Raised when the error status changes.
        /// </summary>
        event EventHandler<ParameterErrorStatusChangedEventArgs> ErrorStatusChanged;

        /// <summary>
        /// Raised when the data quality changes.
        /// </summary>
        event EventHandler<ParameterDataQualityChangedEventArgs> DataQualityChanged;

        /// <summary>
        /// Gets the device value.
        /// </summary>
        object DeviceValue { get; }

        /// <summary>
        /// Gets the time of the device value.
        /// </summary>
        DateTime Timestamp { get; }

        /// <summary>
        /// Gets the pending reads of the parameter.
        /// </summary>
        ParameterReadStatus ReadStatus { get; }

        /// <summary>
        /// Gets the data quality.
        /// </summary>
        ParameterDataQuality DataQuality { get; }

        /// <summary>
        /// Gets the error status.
        /// </summary>
        ParameterErrorStatus ErrorStatus { get; }

        /// <summary>
        /// Sets the device value with its time.
        /// </summary>
        void SetDeviceValue(object value, DateTime timestamp);

        /// <summary>
        /// Sets the device value now.
        /// </summary>
        void SetDeviceValue(object value);

        /// <summary>
        /// Sets the device value from a read result.
        /// </summary>
        void SetDeviceValue(ReadResult readResult);

        /// <summary>
        /// Sets the device value from a write result.
        /// </summary>
        void SetDeviceValue(WriteResult writeResult);

        /// <summary>
        /// Marks the value as uncertain.
        /// </summary>
        void Invalidate();

        /// <summary>
        /// Raises all change events again.
        /// </summary>
        void Refresh();
    }
}
