using System;
using System.ComponentModel;
using System.Globalization;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI
{
    /// <summary>
    /// The common part of the parameter view models: follows the device value of its parameter, renders it
    /// as text, validates the text the user enters and converts it back into a device value. Each parameter
    /// type renders and parses its values in its own subclass.
    /// </summary>
    public abstract class ParameterViewModelBase : IParameterViewModel
    {
        /// <summary>
        /// Never null. A null set through DisplayValue is stored as an empty string.
        /// </summary>
        private string displayValue = string.Empty;
        /// <summary>
        /// The text of the device value. An entry that does not parse counts as changed exactly
        /// when it differs from this text.
        /// </summary>
        private string deviceDisplayValue = string.Empty;
        /// <summary>
        /// The entry in the shown domain (e.g. the presentation unit). Null while the entry is
        /// invalid or the device has no value.
        /// </summary>
        private object validatedDisplayValue;
        /// <summary>
        /// The same value in the device domain. It is what ApplyChanges writes, and null means
        /// nothing is written.
        /// </summary>
        private object validatedDisplayValueConverted;
        /// <summary>
        /// True while the entry differs from the device value. While true, device value changes do
        /// not overwrite the entry.
        /// </summary>
        private bool displayValueUpdated;
        private bool isInitialized;
        private string displayMask;
        private IParameter presentationUnit;
        private IUnitConverter unitConverter;
        private bool disposed;

        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterViewModelBase"/> class.
        /// </summary>
        /// <param name="parameter">The parameter shown.</param>
        /// <param name="handling">How the page treats the parameter.</param>
        protected ParameterViewModelBase(IParameter parameter, ParameterHandling handling)
        {
            if (parameter == null)
            {
                throw new ArgumentNullException(nameof(parameter));
            }

            this.DeviceParameter = parameter;
            this.Handling = handling;
            this.Label = new LocalizedString(parameter.Info.Name);
            this.ErrorStatus = new ErrorDetails();

            // These handlers keep the view model attached to its parameter until Dispose removes
            // them.
            parameter.Value.DeviceValueChanged += this.OnDeviceValueChanged;
            parameter.Value.ErrorStatusChanged += this.OnErrorStatusChanged;
            parameter.Unit.DeviceUnitChanged += this.OnUnitChanged;
        }

        /// <inheritdoc/>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <inheritdoc/>
        public IParameter DeviceParameter { get; }

        /// <inheritdoc/>
        public LocalizedString Label { get; }

        /// <inheritdoc/>
        public ErrorDetails ErrorStatus { get; }

        /// <summary>
        /// Gets or sets the validation of entered texts: given the view model and the text, it gives the value,
        /// or null when the text is not valid (and then sets <see cref="ErrorDetails.Validation"/>). When not
        /// set, the parameter type's own validation applies.
        /// </summary>
        public Func<IParameterViewModel, string, object> ValidateValue { get; set; }

        /// <inheritdoc/>
        public string DisplayValue
        {
            get
            {
                return this.displayValue;
            }

            set
            {
                string text = value ?? string.Empty;
                // An unchanged text is neither validated again nor announced.
                if (text == this.displayValue)
                {
                    return;
                }

                this.displayValue = text;
                this.ValidateDisplayValue();
            }
        }

        /// <inheritdoc/>
        public virtual string DisplayValueText
        {
            get { return this.DisplayValue; }
        }

        /// <inheritdoc/>
        public object ValidatedDisplayValue
        {
            get { return this.validatedDisplayValue; }
        }

        /// <inheritdoc/>
        public object ValidatedDisplayValueConverted
        {
            get { return this.validatedDisplayValueConverted; }
        }

        /// <inheritdoc/>
        public object DeviceValue
        {
            get { return this.DeviceParameter.Value.DeviceValue; }
        }

        /// <inheritdoc/>
        public bool DisplayValueUpdated
        {
            get { return this.displayValueUpdated; }
        }

        /// <inheritdoc/>
        public virtual string DisplayUnit
        {
            get
            {
                IParameter unit = this.DeviceParameter.Unit.DeviceUnit;
                if (unit == null)
                {
                    // A parameter without a unit parameter shows its constant unit text, or none.
                    return this.DeviceParameter.Unit.ConstantUnit ?? string.Empty;
                }

                return this.GetUnitText(unit, true);
            }
        }

        /// <inheritdoc/>
        public IParameter PresentationUnit
        {
            get
            {
                return this.presentationUnit;
            }

            set
            {
                // Assigning the same unit parameter again does nothing.
                if (this.presentationUnit == value)
                {
                    return;
                }

                // The value-change handler moves from the old unit parameter to the new one, so
                // only the current one re-renders the value.
                if (this.presentationUnit != null)
                {
                    this.presentationUnit.Value.DeviceValueChanged -= this.OnUnitValueChanged;
                }

                this.presentationUnit = value;
                if (this.presentationUnit != null)
                {
                    this.presentationUnit.Value.DeviceValueChanged += this.OnUnitValueChanged;
                }

                this.OnUnitChanged(this, EventArgs.Empty);
            }
        }

        /// <inheritdoc/>
        public IUnitConverter UnitConverter
        {
            get
            {
                return this.unitConverter;
            }

            set
            {
                // There is no equality check, so every assignment re-renders the value.
                this.unitConverter = value;
                this.OnUnitChanged(this, EventArgs.Empty);
            }
        }

        /// <inheritdoc/>
        public IParameterValidation ValidationInfo
        {
            get { return this.DeviceParameter.Validation; }
        }

        /// <inheritdoc/>
        public string DisplayMask
        {
            get
            {
                return this.displayMask;
            }

            set
            {
                if (this.displayMask == value)
                {
                    return;
                }

                this.displayMask = value;
                this.RaisePropertyChanged(nameof(this.DisplayMask));
                this.RefreshDisplay(false);
            }
        }

        /// <inheritdoc/>
        public bool IsInitialized
        {
            get { return this.isInitialized; }
        }

        /// <summary>
        /// Gets how the page treats the parameter.
        /// </summary>
        internal ParameterHandling Handling { get; }

        /// <summary>
        /// Gets a value indicating whether the parameter is kept only in the UIP (never read or written).
        /// </summary>
        internal bool IsLocal
        {
            get
            {
                // Either the Local handling bit or a local parameter class makes it local.
                return (this.Handling & ParameterHandling.Local) != 0
                    || this.DeviceParameter.Info.ParameterClass == ParameterClass.Local;
            }
        }

        /// <inheritdoc/>
        public void RefreshValue()
        {
            this.RefreshDisplay(true);
        }

        /// <inheritdoc/>
        public virtual void Translate()
        {
            this.Label.Translate();
            // Translating keeps an entry not yet applied.
            this.RefreshDisplay(false);
            this.RaisePropertyChanged(nameof(this.DisplayValueText));
            this.RaisePropertyChanged(nameof(this.DisplayUnit));
        }

        /// <inheritdoc/>
        public bool CheckStatusError(ParameterErrorStatus errorStatus)
        {
            return this.DeviceParameter.Value.ErrorStatus == errorStatus;
        }

        /// <inheritdoc/>
        public void RaisePropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <inheritdoc/>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Stops following the parameter.
        /// </summary>
        /// <param name="disposing">True when called from <see cref="Dispose()"/>.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (this.disposed)
            {
                return;
            }

            if (disposing)
            {
                this.DeviceParameter.Value.DeviceValueChanged -= this.OnDeviceValueChanged;
                this.DeviceParameter.Value.ErrorStatusChanged -= this.OnErrorStatusChanged;
                this.DeviceParameter.Unit.DeviceUnitChanged -= this.OnUnitChanged;
                if (this.presentationUnit != null)
                {
                    this.presentationUnit.Value.DeviceValueChanged -= this.OnUnitValueChanged;
                }
            }

            this.disposed = true;
        }

        /// <summary>
        /// Gives the value shown for a device value (for example converted to the presentation unit).
        /// </summary>
        /// <param name="deviceValue">The device value, not null.</param>
        /// <returns>The value shown.</returns>
        protected virtual object ToDisplayDomain(object deviceValue)
        {
            return deviceValue;
        }

        /// <summary>
        /// Gives the device value for a validated value shown (for example converted to the device unit).
        /// </summary>
        /// <param name="value">The validated value.</param>
        /// <returns>The device value.</returns>
        protected virtual object ToDeviceDomain(object value)
        {
            return value;
        }

        /// <summary>
        /// Renders a value shown as text.
        /// </summary>
        /// <param name="value">The value, not null.</param>
        /// <returns>The text.</returns>
        protected virtual string Format(object value)
        {
            return Convert.ToString(value, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Parses and validates an entered text; on failure sets <see cref="ErrorDetails.Validation"/>.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <returns>The value, or null if the text is not valid.</returns>
        protected abstract object Parse(string text);

        /// <summary>
        /// Marks the entered text as invalid with the standard validation texts.
        /// </summary>
        /// <param name="messageKey">The string table key of the message.</param>
        /// <param name="detailsKey">The string table key of the recommended action, or null.</param>
        /// <param name="arguments">The values put into the recommended action.</param>
        protected void SetValidationError(string messageKey, string detailsKey, params object[] arguments)
        {
            string details = string.Empty;
            // The variant with units falls back to the one without when the unit text (third
            // argument) is empty. E.g. ("0", "100", "") uses STR_ValidationValueBetweenMinAndMax.
            if (detailsKey == "STR_ValidationValueBetweenMinAndMaxUnits" && arguments.Length == 3 && string.IsNullOrEmpty(arguments[2] as string))
            {
                detailsKey = "STR_ValidationValueBetweenMinAndMax";
            }

            if (detailsKey != null)
            {
                details = string.Format(CultureInfo.CurrentCulture, ResourceManager.FindString(detailsKey), arguments);
            }

            this.ErrorStatus.Validation.SetInfo(ResourceManager.FindString(messageKey), details);
        }

        /// <summary>
        /// Gives the text of a unit parameter's value: the text of its entry when its validation has entries,
        /// otherwise the short text of the unit code (a device unit is a protocol unit code, translated by the
        /// <see cref="UnitConverter"/>).
        /// </summary>
        /// <param name="unit">The unit parameter.</param>
        /// <param name="isDeviceUnit">True for a device (protocol) unit, false for a presentation unit code.</param>
        /// <returns>The text.</returns>
        protected string GetUnitText(IParameter unit, bool isDeviceUnit)
        {
            // A unit parameter without a value gives no text.
            object code = unit.Value.DeviceValue;
            if (code == null)
            {
                return string.Empty;
            }

            uint value;
            try
            {
                // A code that is not numeric, is negative or does not fit a uint is shown as its
                // own text. E.g. -1 gives "-1".
                value = Convert.ToUInt32(code, CultureInfo.InvariantCulture);
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException)
            {
                return Convert.ToString(code, CultureInfo.CurrentCulture);
            }

            UnitCode unitCode = (UnitCode)value;
            // Without a converter, a device unit code is taken as a UnitCode as it is.
            if (isDeviceUnit && this.UnitConverter != null)
            {
                unitCode = this.UnitConverter.ConvertProtocolUnitToUipUnit(value);
            }

            string text = UnitTexts.Get(unitCode);
            // The entry lookup uses the unconverted code, since the entries belong to the unit
            // parameter itself.
            if (text.Length == 0)
            {
                string entry = EnumeratedParameterViewModel.FindEntryText(unit.Validation, value);
                text = entry ?? string.Empty;
            }

            return text;
        }

        /// <summary>
        /// Shows the device value again.
        /// </summary>
        /// <param name="dropEntry">True to drop what the user entered; false to keep an entry not yet applied.</param>
        protected void RefreshDisplay(bool dropEntry)
        {
            object deviceValue = this.DeviceValue;
            string text = string.Empty;
            object shown = null;
            bool wasInitialized = this.isInitialized;
            if (deviceValue != null)
            {
                try
                {
                    // A value that cannot be converted or formatted is shown as raw text. With
                    // shown null, ApplyChanges writes nothing for it.
                    shown = this.ToDisplayDomain(deviceValue);
                    text = shown == null ? string.Empty : this.Format(shown);
                }
                catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException)
                {
                    shown = null;
                    text = Convert.ToString(deviceValue, CultureInfo.CurrentCulture);
                }

                // Set once a device value arrives, even when conversion failed, and never reset.
                this.isInitialized = true;
            }

            this.deviceDisplayValue = text;
            // An entry is revalidated against the new device value. E.g. after the entered 5 is
            // written and the device reports 5, the entry counts as unchanged and gives way to the
            // device text.
            if (!dropEntry && this.displayValueUpdated)
            {
                // The user's entry stays while it differs from the device value (once written, it does not).
                this.ValidateDisplayValue();
                if (this.displayValueUpdated)
                {
                    return;
                }
            }

            // A change notice only on a change: pages refresh themselves when a value they show changes.
            object converted = shown == null ? null : deviceValue;
            // Dropping an entry that differed always counts as a change.
            bool changed = this.displayValueUpdated || wasInitialized != this.isInitialized || this.displayValue != text
                || !Equals(this.validatedDisplayValue, shown) || !Equals(this.validatedDisplayValueConverted, converted);

            this.displayValue = text;
            this.validatedDisplayValue = shown;
            this.validatedDisplayValueConverted = converted;
            this.displayValueUpdated = false;
            // The text now comes from the device, so an error raised by an earlier entry no longer
            // applies.
            if (this.ErrorStatus.Validation.IsSet)
            {
                this.ErrorStatus.Validation.ClearInfo();
            }

            if (changed)
            {
                this.RaiseValueChanged();
            }
        }

        /// <summary>
        /// Marks the view model as showing a value although the device has none (a local value's default).
        /// </summary>
        protected void MarkInitialized()
        {
            this.isInitialized = true;
        }

        private void ValidateDisplayValue()
        {
            // A custom validator replaces Parse. Only Parse's success clears the validation error
            // here, so a custom validator clears its own.
            object value = this.ValidateValue != null ? this.ValidateValue(this, this.displayValue) : this.Parse(this.displayValue);
            if (value != null && this.ValidateValue == null)
            {
                this.ErrorStatus.Validation.ClearInfo();
            }

            this.validatedDisplayValue = value;
            this.validatedDisplayValueConverted = value == null ? null : this.ToDeviceDomain(value);
            // A valid entry counts as changed by value and an invalid one by text. E.g. with
            // device value 1.5, the entry "1.50" is not a change, while "abc" is.
            this.displayValueUpdated = value != null
                ? !SameValue(this.validatedDisplayValueConverted, this.DeviceValue)
                : this.displayValue != this.deviceDisplayValue;
            // Raised on every validation, even when nothing changed.
            this.RaiseValueChanged();
        }

        /// <summary>
        /// Tells whether an entered value equals the device value; numbers equal within float precision.
        /// </summary>
        private static bool SameValue(object entered, object device)
        {
            if (entered == null || device == null)
            {
                // Two nulls are the same value. A null and a value are not.
                return entered == device;
            }

            if (entered is float || entered is double || device is float || device is double)
            {
                try
                {
                    double a = Convert.ToDouble(entered, CultureInfo.InvariantCulture);
                    double b = Convert.ToDouble(device, CultureInfo.InvariantCulture);
                    // The tolerance is 1e-6 relative to the larger magnitude, and 1e-6 absolute
                    // below 1. E.g. 1000 and 1000.0005 differ by 0.0005 <= 0.001, so they count as
                    // the same.
                    return Math.Abs(a - b) <= 1e-6 * Math.Max(1.0, Math.Max(Math.Abs(a), Math.Abs(b)));
                }
                catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException)
                {
                    // A value that is not numeric never equals a float.
                    return false;
                }
            }

            // Otherwise values of different types count as equal when their invariant texts match.
            // E.g. (uint)5 and (int)5 both give "5".
            return entered.Equals(device) || string.Equals(
                Convert.ToString(entered, CultureInfo.InvariantCulture),
                Convert.ToString(device, CultureInfo.InvariantCulture),
                StringComparison.Ordinal);
        }

        private void RaiseValueChanged()
        {
            this.RaisePropertyChanged(nameof(this.DisplayValue));
            this.RaisePropertyChanged(nameof(this.DisplayValueText));
            this.RaisePropertyChanged(nameof(this.ValidatedDisplayValue));
            this.RaisePropertyChanged(nameof(this.ValidatedDisplayValueConverted));
            this.RaisePropertyChanged(nameof(this.DisplayValueUpdated));
            this.RaisePropertyChanged(nameof(this.DeviceValue));
            this.RaisePropertyChanged(nameof(this.IsInitialized));
        }

        private void OnDeviceValueChanged(object sender, ParameterValueChangedEventArgs e)
        {
            this.RefreshDisplay(false);
        }

        private void OnErrorStatusChanged(object sender, ParameterErrorStatusChangedEventArgs e)
        {
            // An error status change only notifies. The shown value stays as it is.
            this.RaisePropertyChanged(nameof(this.ErrorStatus));
        }

        private void OnUnitValueChanged(object sender, ParameterValueChangedEventArgs e)
        {
            // A change of the presentation unit's value re-renders like a change of the unit
            // itself.
            this.OnUnitChanged(sender, EventArgs.Empty);
        }

        private void OnUnitChanged(object sender, EventArgs e)
        {
            // Re-rendering keeps an entry not yet applied.
            this.RefreshDisplay(false);
            this.RaisePropertyChanged(nameof(this.DisplayUnit));
            this.RaisePropertyChanged(nameof(this.PresentationUnit));
        }
    }
}
