namespace Solmera.Dalnoren.UI.Pages
{
    using System.Collections.Generic;
    using Solmera.Dalnoren.Framework;
    using Solmera.Dalnoren.UI.Controls;

    /// <summary>
    /// Builder class for creating a view-model for the echo curve page of a history database.
    /// </summary>
    public class DiagEchoCurveEagleViewModelBuilder : PageBuilder<DiagEchoCurveEagleViewModel>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DiagEchoCurveEagleViewModelBuilder"/> class.
        /// </summary>
        /// <param name="uipTools">Convenience class that combines the most common tools to access device, framework and settings.</param>
        /// <param name="parentPage">Reference to parent page.</param>
        public DiagEchoCurveEagleViewModelBuilder(UipUiTools uipTools, IPage parentPage)
        {
            // The view-model is created up front so every builder method below fills the same
            // instance.
            this.Product = new DiagEchoCurveEagleViewModel(uipTools, parentPage);

            // Each part starts unset; the builder method of the same name sets its flag to true
            // once it has run.
            this.Parts["AlertInformation"] = false;
            this.Parts["SetAlertParameters"] = false;
            this.Parts["Antenna"] = false;
            this.Parts["SetDeviceControlInformation"] = false;
        }

        /// <summary>
        /// Sets the provider of the alert categories and texts.
        /// </summary>
        /// <param name="infoProvider">The alert information provider.</param>
        /// <returns>Builder instance.</returns>
        public DiagEchoCurveEagleViewModelBuilder AlertInformation(IAlertInformationProvider infoProvider)
        {
            this.Product.AlertInformationProvider = infoProvider;
            this.Parts["AlertInformation"] = true;
            return this;
        }

        /// <summary>
        /// Sets how the alert summary of a record is shown.
        /// </summary>
        /// <param name="alertStatusMask">The alert summary masks per alert category.</param>
        /// <param name="alertsCountMask">The mask of the alerts counted.</param>
        /// <param name="alertSummaryParameter">The alert summary parameter name.</param>
        /// <returns>Builder instance.</returns>
        public DiagEchoCurveEagleViewModelBuilder SetAlertParameters(Dictionary<int, uint> alertStatusMask, uint alertsCountMask, string alertSummaryParameter)
        {
            // A null name leaves the alert summary parameter null. Unlike the antenna parameters,
            // it is added with ParameterHandling.None rather than Read.
            this.Product.AlertSummaryParameter = alertSummaryParameter == null ? null : this.Product.Parameters.AddParameter(alertSummaryParameter, ParameterHandling.None);
            this.Product.AlertsCountMask = alertsCountMask;

            // A null mask keeps the current masks. Entries are merged, not replaced: a key already
            // present is overwritten, and keys missing from the argument keep their old mask.
            if (alertStatusMask != null)
            {
                foreach (KeyValuePair<int, uint> keyValue in alertStatusMask)
                {
                    this.Product.AlertStatusMask[keyValue.Key] = keyValue.Value;
                }
            }

            this.Parts["SetAlertParameters"] = true;
            return this;
        }

        /// <summary>
        /// Sets the antenna parameters that choose the antenna drawn on the chart.
        /// </summary>
        /// <param name="antennaTypeParameter">The antenna type parameter name.</param>
        /// <param name="antennaExtensionLengthParameter">The antenna extension length parameter name, or null if the device has none.</param>
        /// <returns>Builder instance.</returns>
        public DiagEchoCurveEagleViewModelBuilder Antenna(string antennaTypeParameter, string antennaExtensionLengthParameter)
        {
            // Either name may be null; AddParameter then yields a null parameter instead of adding
            // one.
            this.Product.AntennaTypeParameter = this.AddParameter(antennaTypeParameter);
            this.Product.AntennaExtensionLengthParameter = this.AddParameter(antennaExtensionLengthParameter);
            this.Parts["Antenna"] = true;
            return this;
        }

        /// <summary>
        /// Sets the transmitter head drawn on the chart and the provider of the antenna and seal drawn.
        /// </summary>
        /// <param name="transmitterHeadType">The transmitter head.</param>
        /// <param name="deviceControlInformationProvider">The provider of the antenna and seal.</param>
        /// <returns>Builder instance.</returns>
        public DiagEchoCurveEagleViewModelBuilder SetDeviceControlInformation(
            DeviceControlTransmitterHeadType transmitterHeadType,
            IDeviceControlInformationProvider deviceControlInformationProvider)
        {
            this.Product.TransmitterHeadType = transmitterHeadType;
            this.Product.DeviceControlInformationProvider = deviceControlInformationProvider;
            // Raised only after both the head type and the provider are assigned, so the change
            // handler sees the new pair together.
            this.Product.OnDeviceControlInformationChanged();
            this.Parts["SetDeviceControlInformation"] = true;
            return this;
        }

        /// <summary>
        /// Adds the named parameter with Read handling, or returns null for a null name so optional
        /// parameters can stay unset.
        /// </summary>
        private IParameterViewModel AddParameter(string parameterName)
        {
            if (parameterName == null)
            {
                return null;
            }

            return this.Product.Parameters.AddParameter(parameterName, ParameterHandling.Read);
        }
    }
}
