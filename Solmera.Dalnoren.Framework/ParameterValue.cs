/*
 * Holds the last value read from or written to a device, together with its timestamp, error status
 * and data quality, and raises an event for each. The SetDeviceValue overloads are the way in. A
 * successful read or write stores the value and timestamp, raises DeviceValueChanged, and then
 * sets NoError and Good. A failed one keeps the old value and sets an error status and Uncertain
 * quality. Status and quality events fire only on an actual change. DeviceValueChanged fires
 * whenever a non-null value is stored. Refresh re-raises all three, and disposal silences every
 * event.
 */
using System;

namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// The implementation of <see cref="IParameterValue"/>
    /// </summary>
    public class ParameterValue : IParameterValue
    {
        private bool disposed = false;
        private ParameterErrorStatus errorStatus;
        private ParameterDataQuality dataQuality;

        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterValue"/> class.
        /// </summary>
        public ParameterValue()
            : this(ParameterDataQuality.Uncertain, ParameterErrorStatus.NoError)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterValue"/> class.
        /// </summary>
        /// <param name="dataQuality">Initial parameter data quality.</param>
        /// <param name="errorStatus">Initial parameter error status.</param>
        public ParameterValue(ParameterDataQuality dataQuality, ParameterErrorStatus errorStatus)
        {
            // Timestamp holds the creation time and DeviceValue is null until a value is set.
            Timestamp = DateTime.Now;
            ReadStatus = new ParameterReadStatus();
            // Assigned to the fields directly, so construction raises no events.
            this.dataQuality = dataQuality;
            this.errorStatus = errorStatus;
        }

        /// <seealso cref="IParameterValue.DeviceValueChanged"/>
        public event EventHandler<ParameterValueChangedEventArgs> DeviceValueChanged;

        /// <seealso cref="IParameterValue.ErrorStatusChanged"/>
        public event EventHandler<ParameterErrorStatusChangedEventArgs> ErrorStatusChanged;

        /// <seealso cref="IParameterValue.DataQualityChanged"/>
        public event EventHandler<ParameterDataQualityChangedEventArgs> DataQualityChanged;

        /// <seealso cref="IParameterValue.DeviceValue"/>
        public object DeviceValue { get; private set; }

        /// <seealso cref="IParameterValue.Timestamp"/>
        public DateTime Timestamp { get; private set; }

        /// <seealso cref="IParameterValue.ReadStatus"/>
        public ParameterReadStatus ReadStatus { get; }

        /// <seealso cref="IParameterValue.DataQuality"/>
        public ParameterDataQuality DataQuality
        {
            get
            {
                return dataQuality;
            }
            private set
            {
                // Only a real change raises the event; setting Good twice gives one event.
                if (dataQuality != value)
                {
                    dataQuality = value;
                    RaiseDataQualityChanged();
                }
            }
        }

        /// <seealso cref="IParameterValue.ErrorStatus"/>
        public ParameterErrorStatus ErrorStatus
        {
            get
            {
                return errorStatus;
            }
            private set
            {
                if (errorStatus != value)
                {
                    errorStatus = value;
                    RaiseErrorStatusChanged();
                }
            }
        }

        /// <seealso cref="IParameterValue.SetDeviceValue(object, DateTime)"/>
        public void SetDeviceValue(object value, DateTime timestamp)
        {
            // Null is rejected here. The result-based overloads, by contrast, accept a null Value
            // from a completed result.
            DeviceValue = value ?? throw new ArgumentNullException("value");
            Timestamp = timestamp;

            // Raised before status and quality are updated, so handlers still see the old
            // ErrorStatus and DataQuality.
            RaiseDeviceValueChanged();

            // An InvalidName status survives plain value sets: value and timestamp are stored, but
            // status and quality stay as they were. Only a completed read or write clears it.
            if (errorStatus != ParameterErrorStatus.InvalidName)
            {
                ErrorStatus = ParameterErrorStatus.NoError;
                DataQuality = ParameterDataQuality.Good;
            }
        }
        
        /// <seealso cref="IParameterValue.SetDeviceValue(object)"/>
        public void SetDeviceValue(object value)
        {
            // Added so that existing UIP implementations do not require timestamping
            SetDeviceValue(value, DateTime.Now);
        }

        /// <seealso cref="IParameterValue.SetDeviceValue(ReadResult)"/>
        public void SetDeviceValue(ReadResult readResult)
        {
            if (readResult == null)
            {
                throw new ArgumentNullException("readResult");
            }

            // Only Completed counts as success. Any other status leaves DeviceValue and Timestamp
            // unchanged.
            if (readResult.Status == Solmera.Dalnoren.Framework.ReadStatus.Completed)
            {
                DeviceValue = readResult.Value;
                Timestamp = readResult.Timestamp;

                RaiseDeviceValueChanged();

                ErrorStatus = ParameterErrorStatus.NoError;
                DataQuality = ParameterDataQuality.Good;
            }
            else
            {
                // InvalidName stays InvalidName, and every other read failure becomes
                // CommunicationError.
                ErrorStatus = readResult.Status == Solmera.Dalnoren.Framework.ReadStatus.InvalidName ? ParameterErrorStatus.InvalidName : ParameterErrorStatus.CommunicationError;
                DataQuality = ParameterDataQuality.Uncertain;
            }
        }

        /// <seealso cref="IParameterValue.SetDeviceValue(WriteResult)"/>
        public void SetDeviceValue(WriteResult writeResult)
        {
            if (writeResult == null)
            {
                throw new ArgumentNullException("writeResult");
            }

            if (writeResult.Status == WriteStatus.Completed)
            {
                DeviceValue = writeResult.ValueWritten;
                Timestamp = writeResult.Timestamp;

                RaiseDeviceValueChanged();

                ErrorStatus = ParameterErrorStatus.NoError;
                DataQuality = ParameterDataQuality.Good;
            }
            else
            {
                // Write failures other than InvalidName become DeviceError, unlike read failures,
                // which become CommunicationError.
                ErrorStatus = writeResult.Status == WriteStatus.InvalidName ? ParameterErrorStatus.InvalidName : ParameterErrorStatus.DeviceError;
                DataQuality = ParameterDataQuality.Uncertain;
            }
        }

        /// <seealso cref="IParameterValue.Invalidate"/>
        public void Invalidate()
        {
            // Only the quality drops. Value, timestamp and error status stay as they are.
            DataQuality = ParameterDataQuality.Uncertain;
        }

        /// <seealso cref="IParameterValue.Refresh"/>.
        public void Refresh()
        {
            // Re-raises all three events with the current state even if nothing changed.
            // DeviceValueChanged is still skipped while the value is null.
            RaiseDeviceValueChanged();
            RaiseDataQualityChanged();
            RaiseErrorStatusChanged();
        }

        // The ToString of this object expands the DeviceValue object into a string.
        // This method is heavily used by data binding
        public override string ToString()
        {
            // Returns the literal text "null" while no value has been set.
            string expandedValue = "null"; 

            if (DeviceValue != null)
            {
                expandedValue = DeviceValue.ToString();
            }

            return expandedValue;
        }

        /// <summary>
        /// Releases all resources used by this ParameterValue
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
                return;

            if (disposing)
            {
                // Clearing the events drops the references to all subscribers.
                DeviceValueChanged = null;
                ErrorStatusChanged = null;
                DataQualityChanged = null;
            }

            disposed = true;
        }

        /// <summary>
        /// Raises the device value changed event.
        /// </summary>
        private void RaiseDeviceValueChanged()
        {
            // A null value never raises the event, so handlers always receive a non-null value.
            if (DeviceValue == null || disposed)
            {
                return;
            }

            DeviceValueChanged?.Invoke(this, new ParameterValueChangedEventArgs(DeviceValue, Timestamp));
        }

        /// <summary>
        /// Raises the error status changed event.
        /// </summary>
        private void RaiseErrorStatusChanged()
        {
            if (disposed)
            {
                return;
            }
                
            // Passes the field's value at the moment the event is raised.
            ErrorStatusChanged?.Invoke(this, new ParameterErrorStatusChangedEventArgs(errorStatus));
        }

        /// <summary>
        /// Raises the data quality changed event.
        /// </summary>
        private void RaiseDataQualityChanged()
        {
            if (disposed)
            {
                return;
            }

            DataQualityChanged?.Invoke(this, new ParameterDataQualityChangedEventArgs(dataQuality));
        }
    }
}
