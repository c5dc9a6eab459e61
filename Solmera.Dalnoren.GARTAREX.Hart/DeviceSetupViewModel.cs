/*
 * Builds the tabbed device setup page. The constructor sets up two parameter caches and narrows
 * the PV assignment choices. It then adds six child pages in a fixed order: HART, units, analog
 * output, display, security and identification. The HART and analog output pages each get their
 * own list copies, but those lists hold the same parameter objects from both caches. The
 * identification page gets a URL parameter only when the revision check passes. The first page is
 * selected once all pages exist.
 */
using System.Collections.Generic;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Pages;
using Solmera.Dalnoren.UI.Controls;

namespace Solmera.Dalnoren.GARTAREX.Hart
{
    public class DeviceSetupViewModel : TabbedDevicePageBase
    {
        public DeviceSetupViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            // The tab caption is a resource key, resolved at display time rather than as literal
            // text.
            Label.Reference = "STR_DeviceSetup";

            var analogOutputParameterCache = new ParameterCache(UipTools.Device);
            analogOutputParameterCache.AddParameter("AoutCtrl-PVAssignment");
            analogOutputParameterCache.AddParameter("AoutCtrl-LowerRangeValue");
            analogOutputParameterCache.AddParameter("AoutCtrl-UpperRangeValue");

            // Only these five codes, with their localized labels, replace the selectable items of
            // PV assignment. The cast below throws InvalidCastException if that parameter's
            // validation info is any other type.
            List<ParameterValidationEntry<uint>> pvAssignmentItems = new List<ParameterValidationEntry<uint>>
            {
                new LocalizedEnumeratedParameterEntry(0, "STR_Level"),
                new LocalizedEnumeratedParameterEntry(1, "STR_Ullage"),
                new LocalizedEnumeratedParameterEntry(4, "STR_Volume"),
                new LocalizedEnumeratedParameterEntry(6, "STR_ScaledVariable"),
                new LocalizedEnumeratedParameterEntry(9, "STR_UserDefinedVariable")
            };

            ((ValueWithItemsParameterValidation<uint>)analogOutputParameterCache["AoutCtrl-PVAssignment"].ValidationInfo).Items = pvAssignmentItems;

            var communicationParameterCache = new ParameterCache(UipTools.Device);
            // This is kept in its own cache so both pages can receive it as a separate list.
            communicationParameterCache.AddParameter("LoopCurrentMode");

            // Each new List copies only the references, so this page and the analog output page
            // work on the same parameter instances. The lambda casts the options object to
            // R5408DeviceOptions and throws if it is any other type.
            Pages.Add(new DeviceSetupHartViewModel(UipTools, this, new List<IParameterViewModel>(analogOutputParameterCache.Parameters.Values), new List<IParameterViewModel>(communicationParameterCache.Parameters.Values), new PaidParameterHelper(), o => ((R5408DeviceOptions)o).IsOptionCalculateResponseTimeEnabled));

            // Each unit category is bound to one device parameter and restricted to the listed
            // codes and labels. Build is called once, after every Set call.
            Pages.Add(new DeviceSetupUnitsViewModelBuilder(UipTools, this)
                .SetLengthUnits("CM_Unit-LengthUnit", new List<ParameterValidationEntry<uint>>
                {
                    new LocalizedEnumeratedParameterEntry(45, "STR_MetersM"),
                    new LocalizedEnumeratedParameterEntry(48, "STR_CentimetersCm"),
                    new LocalizedEnumeratedParameterEntry(49, "STR_MillimetersMm"),
                    new LocalizedEnumeratedParameterEntry(44, "STR_FeetFt"),
                    new LocalizedEnumeratedParameterEntry(47, "STR_InchesIn"),
                })
                .SetTemperatureUnits("CM_Unit-TemperatureUnit", new List<ParameterValidationEntry<uint>>
                {
                    new LocalizedEnumeratedParameterEntry(32, "STR_DegreeCelciusDegC"),
                    new LocalizedEnumeratedParameterEntry(33, "STR_DegreeFahrenheitDegF"),
                })
                .SetVelocityUnits("CM_Unit-VelocityUnit", new List<ParameterValidationEntry<uint>>
                {
                    new LocalizedEnumeratedParameterEntry(21, "STR_MetersPerSecondMS"),
                    new LocalizedEnumeratedParameterEntry(120, "STR_MetersPerHourMH"),
                    new LocalizedEnumeratedParameterEntry(20, "STR_FeetPerSecondFtS"),
                    new LocalizedEnumeratedParameterEntry(114, "STR_InchesPerSecondInS"),
                    new LocalizedEnumeratedParameterEntry(115, "STR_InchesPerMinuteInMin"),
                })
                .SetVolumeUnits("CM_Unit-VolumeUnit", new List<ParameterValidationEntry<uint>>
                {
                    new LocalizedEnumeratedParameterEntry(43, "STR_CubicMetersM3"),
                    new LocalizedEnumeratedParameterEntry(41, "STR_LitersL"),
                    new LocalizedEnumeratedParameterEntry(112, "STR_CubicFeetFt3"),
                    new LocalizedEnumeratedParameterEntry(113, "STR_CubicInchesIn3"),
                    new LocalizedEnumeratedParameterEntry(46, "STR_BarrelsBbl"),
                    new LocalizedEnumeratedParameterEntry(40, "STR_UsGallonsUsGal"),
                    new LocalizedEnumeratedParameterEntry(42, "STR_ImperialGallonsImpGal"),
                    new LocalizedEnumeratedParameterEntry(111, "STR_CubicYardsYd3")
                })
                .Build());

            // This gets fresh lists over the same analog output and communication parameters that
            // the HART page received.
            Pages.Add(new DeviceSetupAnalogOutputViewModel(UipTools, this, new List<IParameterViewModel>(analogOutputParameterCache.Parameters.Values), new List<IParameterViewModel>(communicationParameterCache.Parameters.Values), new PaidParameterHelper()));
            Pages.Add(new DeviceSetupDisplayViewModel(UipTools, this));

            // The builder maps each security feature to device parameter or property names. Build
            // produces the page only after every mapping is set.
            Pages.Add(new DeviceSetupSecurityViewModelBuilder(UipTools, this)
                .DeviceOptions("DeviceInfo-SwFuncActive")
                .WriteProtection("Status-WriteProtectStatus", "IsWriteProtectedSoftware")
                .Sis("PM_SystemInfo-OperationalMode", "CM_HostData-Scratch_0", "PM_SystemInfo-SISModeTimeStamp", "PM_SystemInfo-SISModeCounter")
                .OperationalMode("OperationalMode", "OperationalMode")
                .SafetyMode("SafetyMode", "IsSafetyModeEnabled", "IsSisEnabled", "IsSisCapable")
                .Build());

            // The builder is configured here but not built yet, because whether it gets a URL
            // parameter depends on the revision check below.
            var identification = new IdentificationHartViewModelBuilder(UipTools, this)
                .Antenna("PM_Tank-AntennaType", "PM_Tank-AntennaExtensionLength")
                .DeviceControlInformation(DeviceControlTransmitterHeadType.Type1, new DeviceControlInformationProvider())
                .DeviceModel("CM_Factory-FinalAssemblySerialNo_0", "CM_Factory-ModelCode_0")
                .Date("CM_HART-Date")
                .Tags("CM_HART-Tag", "CM_HART-LongTag")
                .DeviceName("STR_Pelvato5408LevelTransmitter")
                .Descriptor("CM_HART-Descriptor")
                .Message("CM_HART-Message");

            // Short-circuit evaluation means a null uipTools skips the revision check and falls
            // through to a build without the URL parameter.
            if (uipTools != null && GswRevisionHelper.IsGswRevisionActual(UipTools, "1D0"))
            {
                this.Pages.Add(identification
                .SetMyAssetUrlParameter("CM_Factory-UrlString_0")
                .Build());
            }
            else
            {
                this.Pages.Add(identification
                    .Build());
            }
            // With the five Add calls above, index 5 is the identification page. Adding, removing
            // or reordering a page shifts this index onto another tab.
            Pages[5].Label.Reference = "STR_DeviceInformation";

            // The HART page, added first, is the tab shown initially.
            CurrentPageInternal = Pages[0];
        }

        public override string Name
        {
            // This is a fixed identifier, separate from the localized label set in the
            // constructor.
            get { return "DeviceSetup"; }
        }
    }
}
