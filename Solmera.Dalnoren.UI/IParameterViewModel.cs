using System;
using System.ComponentModel;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI
{
    /// <summary>
    /// A device parameter as a page shows and edits it: its device value rendered as text in the presentation
    /// unit (<see cref="DisplayValue"/>), the text the user enters validated back into a value for the device
    /// (<see cref="ValidatedDisplayValueConverted"/>), its label, unit, and error information.
    /// </summary>
    public interface IParameterViewModel : INotifyPropertyChanged, ILocalizable, IDisposable
    {
        /// <summary>
        /// Gets the parameter of the device (or the local parameter) shown.
        /// </summary>
        IParameter DeviceParameter { get; }

        /// <summary>
        /// Gets the label of the parameter.
        /// </summary>
        LocalizedString Label { get; }

        /// <summary>
        /// Gets or sets the value as text: the device value in the presentation unit, or the text the user
        /// entered; setting it validates the text.
        /// </summary>
        string DisplayValue { get; set; }

        /// <summary>
        /// Gets the text shown for the value: for an enumeration the text of the entry, otherwise
        /// <see cref="DisplayValue"/>.
        /// </summary>
        string DisplayValueText { get; }

        /// <summary>
        /// Gets the value of <see cref="DisplayValue"/> once validated (in the presentation unit), or null if
        /// the text is not valid.
        /// </summary>
        object ValidatedDisplayValue { get; }

        /// <summary>
        /// Gets the validated value converted to the device (device unit and type), or null if the text is
        /// not valid: the value that is written.
        /// </summary>
        object ValidatedDisplayValueConverted { get; }

        /// <summary>
        /// Gets the value the device holds.
        /// </summary>
        object DeviceValue { get; }

        /// <summary>
        /// Gets a value indicating whether the user changed the value: <see cref="DisplayValue"/> differs from
        /// the device value.
        /// </summary>
        bool DisplayValueUpdated { get; }

        /// <summary>
        /// Gets the text of the unit the value is shown in.
        /// </summary>
        string DisplayUnit { get; }

        /// <summary>
        /// Gets or sets the parameter that holds the unit the value is shown in (a unit code), or null to show
        /// the device unit.
        /// </summary>
        IParameter PresentationUnit { get; set; }

        /// <summary>
        /// Gets or sets the converter between the device unit and the presentation unit.
        /// </summary>
        IUnitConverter UnitConverter { get; set; }

        /// <summary>
        /// Gets the validation of the parameter (range, entries).
        /// </summary>
        IParameterValidation ValidationInfo { get; }

        /// <summary>
        /// Gets the error information shown beside the value.
        /// </summary>
        ErrorDetails ErrorStatus { get; }

        /// <summary>
        /// Gets or sets the numeric format of the value (for example "F3").
        /// </summary>
        string DisplayMask { get; set; }

        /// <summary>
        /// Gets a value indicating whether the value was shown from the device (or its local default) once.
        /// </summary>
        bool IsInitialized { get; }

        /// <summary>
        /// Shows the device value again, dropping what the user entered.
        /// </summary>
        void RefreshValue();

        /// <summary>
        /// Tells whether the device value has the given error status.
        /// </summary>
        /// <param name="errorStatus">The error status.</param>
        /// <returns>True if the parameter's value has that error status.</returns>
        bool CheckStatusError(ParameterErrorStatus errorStatus);

        /// <summary>
        /// Tells the bindings that a property changed.
        /// </summary>
        /// <param name="propertyName">The name of the property.</param>
        void RaisePropertyChanged(string propertyName);
    }
}
