/*
 * Volume setup page for the fieldbus variant, built on the shared level-setup volume page. It
 * decides whether user-defined tables are offered by comparing a read-only capability parameter
 * against a configured bit mask. It also keeps the page header in step with the chosen calculation
 * method. The builder must fill HostDataScratchParameter and MapVolume before CheckValidity is
 * called. A device-options handler copies the write-protection flag onto each point's input and
 * output parameters.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI.Pages
{
    public class GsVolumeFieldbusViewModel : LevelSetupVolumeViewModel
    {
        #region Constructors
        internal GsVolumeFieldbusViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            // Drops the first entry of the button group the base page creates, so this page offers
            // only the remaining choices.
            Buttons.Items.RemoveAt(0);

            // The header starts empty. SelectButtonExecute sets its reference once a button is
            // chosen, and Translate resolves it.
            PageHeader = new LocalizedString(string.Empty);

            ((INotifyPropertyChanged)UipTools.Device.Options).PropertyChanged += OnDeviceOptionsChanged;
        }
        #endregion

        #region Properties
        public LocalizedString PageHeader { get; }

        /// <summary>
        /// A read-only device parameter set by the builder's SetHostDataScratchParameter. Its
        /// display value is parsed as an unsigned integer in CheckValidity.
        /// </summary>
        internal IParameterViewModel HostDataScratchParameter { get; set; }

        /// <summary>
        /// Bit mask compared against the parsed capability value in CheckValidity. It is set by the
        /// builder's SetVolumeMask.
        /// </summary>
        internal uint MapVolume { get; set; }
        #endregion

        #region Public Methods
        public override void Translate()
        {
            base.Translate();

            PageHeader.Translate();
        }

        public bool CheckValidity()
        {
            bool supportsUserdefinedTables = false;

            uint capabilities;
            // If DisplayValue does not parse as an unsigned integer, TryParse fails and
            // supportsUserdefinedTables stays false, so the page counts as invalid.
            if (uint.TryParse(HostDataScratchParameter.DisplayValue, out capabilities))
            {
                // Every bit of the mask must be present. With MapVolume 0x4, capabilities 0x6
                // passes (0x6 & 0x4 = 0x4) and 0x3 fails (0x3 & 0x4 = 0). A mask of 0 passes
                // whenever parsing succeeds.
                supportsUserdefinedTables = ((capabilities & MapVolume) == MapVolume);
            }

            // A calculation method showing "0" on a write-protected device makes the page invalid
            // even when tables are supported.
            bool writeProtectedPointTable = VolumeCalcMethodParameter.DisplayValue.Equals("0") && UipTools.Device.Options.IsWriteProtected;

            return supportsUserdefinedTables && !writeProtectedPointTable;
        }

        public bool CanMoveToNextPage()
        {
            bool hasValidationErrors = false;
            // Visits every point and ORs the results together. A single Validation status anywhere
            // blocks moving on.
            foreach (var point in PointParameters)
            {
                // Only the Validation error status counts; any other status leaves navigation
                // allowed.
                hasValidationErrors |= point.Value.DeviceParameter.Value.ErrorStatus == ParameterErrorStatus.Validation;
            }
            return !hasValidationErrors;
        }
        #endregion


        #region Protected Methods
        protected override void SelectButtonExecute(int value)
        {
            base.SelectButtonExecute(value);

            // Values other than Trim and Strap change only the base state and leave the header as
            // it was.
            if (value == (int)DialogResult.Trim)
            {
                PageHeader.Reference = "STR_EnterTankDimensionsForVolume";
            }
            else if (value == (int)DialogResult.Strap)
            {
                PageHeader.Reference = "STR_EnterLevelsToStrappingTable";
            }
        }

        protected override void RefreshSelectedButton()
        {
            // When the calculation method shows "0", the Trim selection is forced and the base
            // refresh is skipped entirely.
            if (VolumeCalcMethodParameter.DisplayValue == "0")
            {
                SelectButtonExecute((int)DialogResult.Trim);
                return;
            }

            base.RefreshSelectedButton();
        }
        #endregion

        #region Event Handlers
        private void OnDeviceOptionsChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes to IsWriteProtected are handled; other option changes are ignored.
            if (e.PropertyName.Equals(nameof(Solmera.Dalnoren.Framework.IFieldDeviceOptions.IsWriteProtected)))
            {
                // Points can be null or empty before the page is populated, and then there is
                // nothing to update.
                if (Points != null && Points.Any())
                {
                    var isWriteProtected = UipTools.Device.Options.IsWriteProtected;
                    foreach (var point in Points)
                    {
                        point.InputValue.DeviceParameter.Access.IsWriteProtected = isWriteProtected;
                        point.OutputValue.DeviceParameter.Access.IsWriteProtected = isWriteProtected;
                    }
                }
            }
        }
        #endregion

    }
}
