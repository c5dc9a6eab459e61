/*
 * Builds the device setup screen as a set of tabbed pages: HART, units, analog output, display,
 * security and identification, added in that order. Two parameter caches are created first. One
 * holds the analog output parameters, with the PV assignment choices narrowed to five entries. The
 * other holds the loop current mode. The HART and analog output pages each receive new lists built
 * from both caches. The last page is relabelled, and the first page is made current.
 */
namespace Solmera.Dalnoren.FENVANOR.Hart
{
    using System.Collections.Generic;
    using System.Linq;
    using Solmera.Dalnoren.Framework;
    using Solmera.Dalnoren.UI;
    using Solmera.Dalnoren.UI.Pages;

    /// <summary>
    /// Device setup view model.
    /// </summary>
    public class DeviceSetupViewModel : TabbedDevicePageBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceSetupViewModel"/> class.
        /// </summary>
        /// <param name="uipTools">Uip tools.</param>
        /// <param name="parentPage">Parent page.</param>
        public DeviceSetupViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            // The tab caption is a resource key, resolved through the localization resources
            // rather than used as literal text.
            this.Label.Reference = "STR_DeviceSetup";

            // This cache is read by two pages (HART and analog output), so the PV assignment
            // choices set below apply to both.
            ParameterCache analogOutputParameterCache = new ParameterCache(this.UipTools.Device);
            analogOutputParameterCache.AddParameter("AoutCtrl-PVAssignment");
            analogOutputParameterCache.AddParameter("AoutCtrl-LowerRangeValue");
            analogOutputParameterCache.AddParameter("AoutCtrl-UpperRangeValue");
            // Replacing the validation Items limits the PV assignment to these five device codes,
            // each paired with a display string key; code 6 is the scaled variable that
            // GsScaledVariableViewModel.CheckValidity tests for. The cast in the next statement
            // throws InvalidCastException if the parameter's ValidationInfo is not a
            // ValueWithItemsParameterValidation<uint>.
            var pVAssignment = new List<ParameterValidationEntry<uint>>() 
            {
                new LocalizedEnumeratedParameterEntry(0U, "STR_Level"), 
                new LocalizedEnumeratedParameterEntry(1U, "STR_Ullage"), 
                new LocalizedEnumeratedParameterEntry(4U, "STR_Volume"), 
                new LocalizedEnumeratedParameterEntry(6U, "STR_ScaledVariable"),
                new LocalizedEnumeratedParameterEntry(9u, "STR_UserDefinedVariable"),
            };

            ((ValueWithItemsParameterValidation<uint>)analogOutputParameterCache["AoutCtrl-PVAssignment"].ValidationInfo).Items = pVAssignment;

            // Second cache, holding only LoopCurrentMode; it is handed to the HART and analog
            // output pages alongside the analog output cache.
            ParameterCache cache = new ParameterCache(this.UipTools.Device);
            cache.AddParameter("LoopCurrentMode");
            // The HART page gets its own lists of both caches' parameter view models, a helper,
            // and a predicate that casts the device options to R3408DeviceOptions and reads
            // IsOptionCalculateResponseTimeEnabled (the cast throws for any other options type).
            // It also gets the damping value parameter name. Being added first, it is also the
            // page made current at the end.
            this.Pages.Add(new DeviceSetupHartViewModel(this.UipTools, this, new List<IParameterViewModel>(analogOutputParameterCache.Parameters.Values), new List<IParameterViewModel>(cache.Parameters.Values), new PaidParameterHelper(), o => ((R3408DeviceOptions)o).IsOptionCalculateResponseTimeEnabled, "PM_Sip-DampingValue"));

            // Each Set call pairs a device unit parameter name with the unit codes offered for it;
            // a code absent from a list is not offered as a choice on this page.
            this.Pages.Add(
                new DeviceSetupUnitsViewModelBuilder(this.UipTools, this)
                    .SetLengthUnits(
                        "CM_Unit-LengthUnit",
                        new List<ParameterValidationEntry<uint>>
                        {
                            new LocalizedEnumeratedParameterEntry(45U, "STR_MetersM"),
                            new LocalizedEnumeratedParameterEntry(48U, "STR_CentimetersCm"),
                            new LocalizedEnumeratedParameterEntry(49U, "STR_MillimetersMm"),
                            new LocalizedEnumeratedParameterEntry(44U, "STR_FeetFt"),
                            new LocalizedEnumeratedParameterEntry(47U, "STR_InchesIn"),
                        })
                    .SetTemperatureUnits(
                        "CM_Unit-TemperatureUnit",
                        new List<ParameterValidationEntry<uint>>
                        {
                            new LocalizedEnumeratedParameterEntry(32U, "STR_DegreeCelciusDegC"),
                            new LocalizedEnumeratedParameterEntry(33U, "STR_DegreeFahrenheitDegF"),
                        })
                    .SetVelocityUnits(
                        "CM_Unit-VelocityUnit",
                        new List<ParameterValidationEntry<uint>>()
                        {
                            new LocalizedEnumeratedParameterEntry(21U, "STR_MetersPerSecondMS"),
                            new LocalizedEnumeratedParameterEntry(120U, "STR_MetersPerHourMH"),
                            new LocalizedEnumeratedParameterEntry(20U, "STR_FeetPerSecondFtS"),
                            new LocalizedEnumeratedParameterEntry(114U, "STR_InchesPerSecondInS"),
                            new LocalizedEnumeratedParameterEntry(115U, "STR_InchesPerMinuteInMin"),
                        })
                    .SetVolumeUnits(
                        "CM_Unit-VolumeUnit",
                        new List<ParameterValidationEntry<uint>>
                        {
                            new LocalizedEnumeratedParameterEntry(43U, "STR_CubicMetersM3"),
                            new LocalizedEnumeratedParameterEntry(41U, "STR_LitersL"),
                            new LocalizedEnumeratedParameterEntry(112U, "STR_CubicFeetFt3"),
                            new LocalizedEnumeratedParameterEntry(113U, "STR_CubicInchesIn3"),
                            new LocalizedEnumeratedParameterEntry(46U, "STR_BarrelsBbl"),
                            new LocalizedEnumeratedParameterEntry(40U, "STR_UsGallonsUsGal"),
                            new LocalizedEnumeratedParameterEntry(42U, "STR_ImperialGallonsImpGal"),
                            new LocalizedEnumeratedParameterEntry(111U, "STR_CubicYardsYd3"),
                        })
                    .Build());

            // Built from the same two caches as the HART page, so both pages show the same analog
            // output and loop current parameters.
            this.Pages.Add(new DeviceSetupAnalogOutputViewModel(this.UipTools, this, new List<IParameterViewModel>(analogOutputParameterCache.Parameters.Values), new List<IParameterViewModel>(cache.Parameters.Values), new PaidParameterHelper()));
            this.Pages.Add(new DeviceSetupDisplayViewModel(this.UipTools, this));

            // The security page is assembled only from parameter names and values passed as given;
            // the builder decides how they are used.
            this.Pages.Add(
                new DeviceSetupSecurityViewModelBuilder(this.UipTools, this)
                    .DeviceOptions("DeviceInfo-SwFuncActive")
                    .WriteProtection("Status-WriteProtectStatus", "IsWriteProtectedSoftware", "IsWriteProtectedHardware")
                    .Sis("PM_SystemInfo-OperationalMode", "CM_HostData-Scratch_0", "PM_SystemInfo-SISModeTimeStamp", "PM_SystemInfo-SISModeCounter")
                    .OperationalMode("OperationalMode", "OperationalMode")
                    .SafetyMode("SafetyMode", "IsSafetyModeEnabled", "IsSisEnabled", "IsSisCapable")
                    .SetBluetoothAvailabilityParameters("DeviceInfo-DeviceHWConfig", 16384U, "CM_BLEComInfo-ble_wireless_host")
                    .SetBluetoothParameters("CM_BLEComInfo-ble_radio_uid_0", "CM_BLEComInfo-ble_num_security_resets")
                    .Build());

            // The identification page passes null as the antenna builder's second argument and
            // sets the device name from a resource key rather than from a device parameter.
            this.Pages.Add(
                new IdentificationHartViewModelBuilder(this.UipTools, this)
                    .Antenna("PM_Tank-AntennaType", null)
                    .DeviceControlInformation(Solmera.Dalnoren.UI.Controls.DeviceControlTransmitterHeadType.Average, new DeviceControlInformationProvider())
                    .DeviceModel("CM_Factory-FinalAssemblySerialNo_0", "CM_Factory-ModelCode_0")
                    .Date("CM_HART-Date")
                    .Tags("CM_HART-Tag", "CM_HART-LongTag")
                    .DeviceName("STR_Pelvato3408LevelTransmitter")
                    .Descriptor("CM_HART-Descriptor")
                    .Message("CM_HART-Message")
                    .SetBluetoothParameters("DeviceInfo-DeviceHWConfig", 16384U, "CM_BLEComInfo-ble_radio_uid_0")
                    .SetMyAssetUrlParameter("CM_Factory-UrlString_0")
                    .Build());

            // Last() is the identification page added just above, so this must stay directly after
            // that Add; adding a page in between would relabel the wrong page.
            this.Pages.Last().Label.Reference = "STR_DeviceInformation";

            // Pages[0] is the HART page, so the screen opens on it.
            this.CurrentPageInternal = this.Pages[0];
        }

        /// <summary>
        /// Gets the name of the view model.
        /// </summary>
        public override string Name
        {
            // Fixed identifier for this view model, independent of the localized label.
            get { return "DeviceSetup"; }
        }
    }
}
