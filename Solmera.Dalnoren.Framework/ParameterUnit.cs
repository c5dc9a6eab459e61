/*
 * Describes a parameter's unit either as a fixed string or as a link to another parameter. Setting
 * DeviceUnit moves the subscription to that parameter's DeviceValueChanged event. It also sets
 * DeviceUnitType according to whether the link is absent, enumerated or of another type. A
 * ConstantUnit change raises DeviceUnitChanged only while no device unit is linked. ToString
 * prefers the linked parameter's name over the constant. Disposal detaches from the linked
 * parameter and drops all subscribers, and no event is raised afterwards.
 */
using System;
using System.Collections.Generic;

namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// The implementation of <see cref="IParameterUnit"/>
    /// </summary>
    public class ParameterUnit : IParameterUnit
    {
        /// <summary>
        /// The linked unit parameter. Null means the constant unit applies.
        /// </summary>
        private IParameter deviceUnit;
        private string constantUnit;
        private bool disposed = false;

        public ParameterUnit()
        {
            // Starts as a constant, empty unit until a device unit is set.
            DeviceUnitType = ParameterUnitType.Constant;
            constantUnit = string.Empty;
        }

        /// <seealso cref="IParameterUnit.DeviceUnitChanged"/>
        public event EventHandler<EventArgs> DeviceUnitChanged;

        /// <seealso cref="IParameterUnit.DeviceUnit"/>
        public IParameter DeviceUnit
        {
            get
            {
                return deviceUnit;
            }
            set
            {
                // Assigning the same reference again does nothing, so no event is raised and no
                // handler is added twice.
                if (!EqualityComparer<IParameter>.Default.Equals(deviceUnit, value))
                {
                    // The handler is removed from the old parameter first, so that parameter's
                    // event stops holding a reference to this object.
                    if (deviceUnit != null)
                        deviceUnit.Value.DeviceValueChanged -= OnDeviceUnitChanged;

                    deviceUnit = value;

                    if (deviceUnit != null)
                        deviceUnit.Value.DeviceValueChanged += OnDeviceUnitChanged;

                    // Example: an Enumerated parameter gives Enumerated, a Float parameter gives
                    // Value, and null returns to Constant.
                    if (deviceUnit == null)
                        DeviceUnitType = ParameterUnitType.Constant;
                    else if (deviceUnit.Info.ParameterType == ParameterType.Enumerated)
                        DeviceUnitType = ParameterUnitType.Enumerated;
                    else
                        DeviceUnitType = ParameterUnitType.Value;


                    // Raised for every change of link, including a change to null.
                    RaiseDeviceUnitChanged();
                }
            }
        }

        /// <seealso cref="IParameterUnit.DeviceUnitType"/>
        public ParameterUnitType DeviceUnitType
        {
            get; private set;
        }

        /// <seealso cref="IParameterUnit.ConstantUnit"/>
        public string ConstantUnit
        {
            get
            {
                return constantUnit;
            }
            set
            {
                // Rejecting null keeps the constant unit from ever being null.
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                if (!EqualityComparer<string>.Default.Equals(constantUnit, value))
                {
                    constantUnit = value;

                    // While a device unit is linked, ToString does not show the constant, so
                    // changing it raises no event.
                    if (ParameterUnitType.Constant == DeviceUnitType)
                    {
                        RaiseDeviceUnitChanged();
                    }
                }
            }
        }

        // The ToString of this object expands this unit into a string.
        // This use is heavily used by data binding
        public override string ToString()
        {
            string expandedUnit = string.Empty;

            if (DeviceUnit != null)
                expandedUnit = DeviceUnit.Info.Name;
            else
                expandedUnit = ConstantUnit;

            return expandedUnit;
        }

        /// <summary>
        /// Releases all resources used by this ParameterUnit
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
                // Goes through the setter, which unsubscribes from the linked parameter. Because
                // disposed is still false here, it also raises DeviceUnitChanged one last time
                // before the subscribers are cleared.
                DeviceUnit = null; // Unsubscribe handlers from the parameter object
                DeviceUnitChanged = null;
            }

            disposed = true;
        }

        /// <summary>
        /// Raises the device unit changed event.
        /// </summary>
        private void RaiseDeviceUnitChanged()
        {
            // After disposal no event fires, even if a linked parameter still reports changes.
            if (disposed)
                return;

            DeviceUnitChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raised when associated device unit parameter value changes.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        private void OnDeviceUnitChanged(object sender, ParameterValueChangedEventArgs e)
        {
            // Every value change of the linked parameter is forwarded as a unit change with empty
            // arguments.
            RaiseDeviceUnitChanged();
        }
    }
}
