namespace Solmera.Dalnoren.UI.Pages
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Data;

    using Solmera.Dalnoren.UI.Controls.Tank;
    using Solmera.Dalnoren.UI.Converters;

    /// <summary>
    /// Implementation of the Diagnostics Overview ViewModel for the Hart device type.
    /// </summary>
    public class DiagOverviewViewModelHart : DiagOverviewViewModelBase
    {
        #region Private Fields

        /// <summary>
        /// Indicates whether this instance has already been disposed.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// The 'Analog Output Status' parameter.
        /// </summary>
        private IParameterViewModel analogOutputStatusParameter;

        /// <summary>
        /// The 'Percent of Range Status' parameter.
        /// </summary>
        private IParameterViewModel percentOfRangeStatusParameter;

        /// <summary>
        /// The 'Long Tag' parameter.
        /// </summary>
        private IParameterViewModel longTagParameter;

        /// <summary>
        /// The tag converter.
        /// </summary>
        private readonly IMultiValueConverter tagConverter = new TagContentConverter();

        #endregion

        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="DiagOverviewViewModelHart"/> class.
        /// </summary>
        /// <param name="uipTools">The Uip tools.</param>
        /// <param name="parentPage">The parent page.</param>
        internal DiagOverviewViewModelHart(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            this.AnalogOutputVisibility = Visibility.Visible;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the mapping provider.
        /// </summary>
        /// <value>
        /// The mapping provider.
        /// </value>
        public override VariableMappingProvider MappingProvider
        {
            get
            {
                return base.MappingProvider;
            }

            internal set
            {
                if (this.MappingProvider != value)
                {
                    base.MappingProvider = value;
                    // ToList makes a new list, so the padding below never changes the provider's
                    // own collection; value must not be null. Example: a provider with 4 variables
                    // gets 3 empty VariableMapping entries appended, giving 7. A provider with 9
                    // keeps all 9.
                    this.Variables = value.Variables.ToList();

                    // Ensure that always 7 variables are used
                    while (this.Variables.Count < 7)
                    {
                        this.Variables.Add(new VariableMapping());
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the 'Analog Output Status' parameter.
        /// </summary>
        /// <value>The 'Analog Output Status' parameter.</value>
        internal IParameterViewModel AnalogOutputStatusParameter
        {
            private get
            {
                return this.analogOutputStatusParameter;
            }

            set
            {
                if (this.AnalogOutputStatusParameter != value)
                {
                    this.analogOutputStatusParameter = value;
                    // The handler is subscribed on the new instance right after it is stored, so a
                    // null value throws here. Setting the same instance again is skipped, so the
                    // handler is not attached twice to one instance.
                    this.AnalogOutputStatusParameter.PropertyChanged += this.OnAnalogOutputStatusChanged;
                }
            }
        }

        /// <summary>
        /// Gets or sets the 'Percent of Range Status' parameter.
        /// </summary>
        /// <value>The 'Percent of Range Status' parameter.</value>
        internal IParameterViewModel PercentOfRangeStatusParameter
        {
            private get
            {
                return this.percentOfRangeStatusParameter;
            }

            set
            {
                if (this.PercentOfRangeStatusParameter != value)
                {
                    this.percentOfRangeStatusParameter = value;
                    // Same pattern as AnalogOutputStatusParameter: the value must not be null.
                    this.PercentOfRangeStatusParameter.PropertyChanged += this.OnPercentOfRangeStatusChanged;
                }
            }
        }

        /// <summary>
        /// Gets or sets the 'Long Tag' parameter.
        /// </summary>
        /// <value>The 'Long Tag' parameter.</value>
        internal IParameterViewModel LongTagParameter
        {
            private get
            {
                return this.longTagParameter;
            }

            set
            {
                if (this.LongTagParameter != value)
                {
                    this.longTagParameter = value;
                    // Long tag changes also go through OnTagParameterChanged, so the combined Tag
                    // is rebuilt when either part of the tag changes.
                    this.LongTagParameter.PropertyChanged += this.OnTagParameterChanged;
                }
            }
        }

        /// <summary>
        /// Gets or sets the 'VariableMapping1' parameter.
        /// </summary>
        /// <value>The 'VariableMapping1' parameter.</value>
        internal IParameterViewModel VariableMapping1Parameter
        {
            // Only the setter is reachable from the builder; the getter is private to this class.
            private get;
            set;
        }

        /// <summary>
        /// Gets or sets the 'VariableMapping2' parameter.
        /// </summary>
        /// <value>The 'VariableMapping2' parameter.</value>
        internal IParameterViewModel VariableMapping2Parameter
        {
            private get;
            set;
        }

        /// <summary>
        /// Gets or sets the 'VariableMapping3' parameter.
        /// </summary>
        /// <value>The 'VariableMapping3' parameter.</value>
        internal IParameterViewModel VariableMapping3Parameter
        {
            private get;
            set;
        }

        /// <summary>
        /// Gets or sets the 'Level Lower Range' parameter.
        /// </summary>
        /// <value>The 'Level Lower Range' parameter.</value>
        internal IParameterViewModel LevelLowerRangeParameter
        {
            private get;
            set;
        }

        /// <summary>
        /// Gets or sets the 'Level Upper Range' parameter.
        /// </summary>
        /// <value>The 'Level Upper Range' parameter.</value>
        internal IParameterViewModel LevelUpperRangeParameter
        {
            private get;
            set;
        }

        /// <summary>
        /// Sets the 'Ullage Lower Range' parameter.
        /// </summary>
        /// <value>The 'Ullage Lower Range' parameter.</value>
        internal IParameterViewModel UllageLowerRangeParameter
        {
            private get;
            set;
        }

        /// <summary>
        /// Sets the 'Ullage Upper Range' parameter.
        /// </summary>
        /// <value>The 'Ullage Upper Range' parameter.</value>
        internal IParameterViewModel UllageUpperRangeParameter
        {
            private get;
            set;
        }

        /// <summary>
        /// Gets or sets the 'StatusMask' dictionary.
        /// </summary>
        /// <value>The 'StatusMask' dictionary.</value>
        internal IDictionary<ParameterStatusState, uint> StatusMask
        {
            // ConvertStatus indexes this with Warning and Valid, so the dictionary must hold both
            // keys. A missing key makes the lookup throw.
            private get;
            set;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">
        /// <c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // Handlers are removed only on the first call with disposing true, and all three
            // parameters must be non-null by then. The flag is set whatever the argument, so after
            // the first call no later call unsubscribes.
            if (!this.disposed && disposing)
            {
                this.AnalogOutputStatusParameter.PropertyChanged -= this.OnAnalogOutputStatusChanged;
                this.PercentOfRangeStatusParameter.PropertyChanged -= this.OnPercentOfRangeStatusChanged;
                this.LongTagParameter.PropertyChanged -= this.OnTagParameterChanged;
            }

            this.disposed = true;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Updates the PV Range info.
        /// </summary>
        protected override void UpdatePvRangeInfo()
        {
            if (this.disposed)
            {
                return;
            }

            // The PV assignment display value is parsed as an int. Exactly 1 selects the ullage
            // ranges; any other number, or text that does not parse, selects the level ranges.
            bool isPvDistance = false;
            if (int.TryParse(this.PvAssignmentParameter.DisplayValue, out int result))
            {
                isPvDistance = result == 1;
            }

            // Set before the ranges are chosen, because the branch below reads the property back.
            this.IsPvDistance = isPvDistance;

            double low = 0;
            double high = 0;

            IParameterViewModel lowerRangeParameter = this.LevelLowerRangeParameter;
            IParameterViewModel upperRangeParameter = this.LevelUpperRangeParameter;

            if (this.IsPvDistance)
            {
                lowerRangeParameter = this.UllageLowerRangeParameter;
                upperRangeParameter = this.UllageUpperRangeParameter;
            }

            // Each bound falls back to 0 independently when its value is not a boxed float.
            // Example: assignment "1" with ullage bounds 0.5f and 20f gives Range0 = 0.5 and
            // Range100 = 20.
            if (lowerRangeParameter.ValidatedDisplayValueConverted is float floatValue1)
            {
                low = floatValue1;
            }

            if (upperRangeParameter.ValidatedDisplayValueConverted is float floatValue2)
            {
                high = floatValue2;
            }

            this.Range0 = low;
            this.Range100 = high;
        }

        /// <summary>
        /// Called when the Tag parameter has changed.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        protected override void OnTagParameterChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnTagParameterChanged(sender, e);
            if (e.PropertyName == nameof(IParameterViewModel.DisplayValue))
            {
                // Both tag parameters are read whichever one raised the change, so both must be
                // set. The converter result is cast to string, so a non-string result would throw
                // InvalidCastException.
                this.Tag =
                    (string)this.tagConverter.Convert(
                        new object[]
                        {
                            this.TagParameter.DisplayValue,
                            this.LongTagParameter.DisplayValue
                        },
                        typeof(string),
                        null,
                        CultureInfo.CurrentCulture);
            }
        }

        /// <summary>
        /// Called when the [Analog output status changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void OnAnalogOutputStatusChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IParameterViewModel.DisplayValue))
            {
                // Reads the stored parameter, not sender, and ignores changes to any property
                // other than DisplayValue.
                this.AnalogOutputStatus = this.ConvertStatus(this.AnalogOutputStatusParameter.DisplayValue);
            }
        }

        /// <summary>
        /// Converts the status to enum.
        /// </summary>
        /// <param name="statusDisplayValue">The status display value.</param>
        /// <returns>Parsed value of the status.</returns>
        private ParameterStatusState ConvertStatus(string statusDisplayValue)
        {
            var status = ParameterStatusState.Valid;
            // Null, empty, negative or non-numeric text fails this test, and the status stays
            // Valid.
            if (!string.IsNullOrEmpty(statusDisplayValue) && uint.TryParse(statusDisplayValue, out uint statusValue))
            {
                // Warning is tested first and wins: if all warning-mask bits are set, the result
                // is Warning even when valid bits are missing. Otherwise, any missing valid-mask
                // bit gives Invalid. Example with a Warning mask of 0x4 and a Valid mask of 0x1: 5
                // or 4 gives Warning, 1 gives Valid and 0 gives Invalid. A Warning mask of 0
                // matches every parsed value.
                if ((statusValue &
                    this.StatusMask[ParameterStatusState.Warning]) ==
                    this.StatusMask[ParameterStatusState.Warning])
                {
                    status = ParameterStatusState.Warning;
                }
                else if ((statusValue &
                    this.StatusMask[ParameterStatusState.Valid]) !=
                    this.StatusMask[ParameterStatusState.Valid])
                {
                    status = ParameterStatusState.Invalid;
                }
            }

            return status;
        }

        /// <summary>
        /// Called when the [percent of range status changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void OnPercentOfRangeStatusChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IParameterViewModel.DisplayValue))
            {
                this.PercentOfRangeStatus = this.ConvertStatus(this.PercentOfRangeStatusParameter.DisplayValue);
            }
        }
        #endregion
    }
}
