/*
 * Backs the fieldbus units page for length, volume, temperature and velocity. The constructor
 * registers the four MTB unit parameters and replaces each one's item list with localized code and
 * string pairs, so each unit's choices come from those lists. After changes are applied, and on a
 * forced refresh, the presentation-units command runs so that derived local parameters follow the
 * units. After applying, the page also invalidates the four CM_Unit device parameters before the
 * base callback.
 */
using System.Collections.Generic;
using System.Windows.Threading;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX
{

    public class DeviceSetupUnitsFieldbusViewModel : DevicePageBase
    {
        // Constructors
        public DeviceSetupUnitsFieldbusViewModel(UipUiTools uipTools, IPage parentPage) 
            : base(uipTools, parentPage)
        {
            Label.Reference = "STR_Units";
            // The four parameters are added here, before the lookups below index Parameters by the
            // same names.
            Parameters.AddParameter("MTB.LENGTH_UNITS");
            Parameters.AddParameter("MTB.VOLUME_UNITS");
            Parameters.AddParameter("MTB.TEMPERATURE_UNITS");
            // Each list below replaces that parameter's Items through a cast to
            // ValueWithItemsParameterValidation<uint>, which throws if the validation is of
            // another type. A code outside a list has no localized entry on this page.
            Parameters.AddParameter("MTB.VELOCITY_UNITS");
            
            // Setup the length units localization string references
            List<ParameterValidationEntry<uint>> items = new List<ParameterValidationEntry<uint>>()
            {
                new LocalizedEnumeratedParameterEntry(1010, "STR_MetersM"),
                new LocalizedEnumeratedParameterEntry(1012, "STR_CentimetersCm"),
                new LocalizedEnumeratedParameterEntry(1013, "STR_MillimetersMm"),
                new LocalizedEnumeratedParameterEntry(1018, "STR_FeetFt"),
                new LocalizedEnumeratedParameterEntry(1019, "STR_InchesIn"),
            };

            ((ValueWithItemsParameterValidation<uint>)Parameters["MTB.LENGTH_UNITS"].ValidationInfo).Items = items;
            
            // Setup the volume units localization string references
            items = new List<ParameterValidationEntry<uint>>()
            {
                new LocalizedEnumeratedParameterEntry(1034, "STR_CubicMetersM3"),
                new LocalizedEnumeratedParameterEntry(1038, "STR_LitersL"),
                new LocalizedEnumeratedParameterEntry(1043, "STR_CubicFeetFt3"),
                new LocalizedEnumeratedParameterEntry(1042, "STR_CubicInchesIn3"),
                new LocalizedEnumeratedParameterEntry(1051, "STR_BarrelsBbl"),
                new LocalizedEnumeratedParameterEntry(1048, "STR_UsGallonsUsGal"),
                new LocalizedEnumeratedParameterEntry(1049, "STR_ImperialGallonsImpGal"),
                new LocalizedEnumeratedParameterEntry(1044, "STR_CubicYardsYd3"),
            };

            ((ValueWithItemsParameterValidation<uint>)Parameters["MTB.VOLUME_UNITS"].ValidationInfo).Items = items;
            
            // Setup the temperature units localization string references
            items = new List<ParameterValidationEntry<uint>>()
            {
                new LocalizedEnumeratedParameterEntry(1001, "STR_DegreeCelciusDegC"),
                new LocalizedEnumeratedParameterEntry(1002, "STR_DegreeFahrenheitDegF"),
            };

            ((ValueWithItemsParameterValidation<uint>)Parameters["MTB.TEMPERATURE_UNITS"].ValidationInfo).Items = items;
            
            // Setup the velocity units localization string references
            items = new List<ParameterValidationEntry<uint>>()
            {
                new LocalizedEnumeratedParameterEntry(1061, "STR_MetersPerSecondMS"),
                new LocalizedEnumeratedParameterEntry(1063, "STR_MetersPerHourMH"),
                new LocalizedEnumeratedParameterEntry(1067, "STR_FeetPerSecondFtS"),
                new LocalizedEnumeratedParameterEntry(1066, "STR_InchesPerSecondInS"),
                new LocalizedEnumeratedParameterEntry(1069, "STR_InchesPerMinuteInMin"),
            };

            ((ValueWithItemsParameterValidation<uint>)Parameters["MTB.VELOCITY_UNITS"].ValidationInfo).Items = items;
        }

        public override string Name
        {
            get
            {
                return "Units";
            }
        }

        /// <summary>
        /// Order matters here. The presentation-units command runs first, then the four CM_Unit
        /// parameters are invalidated, and the base callback comes last. These CM_Unit parameters
        /// are fetched from the device by name, apart from the MTB entries in Parameters.
        /// </summary>
        protected override void ApplyChangesCallback()
        {
            // Call the presentation units command to update local device parameters that are derived from the volume units parameter
            ((R5408UipUiCommands)base.UipTools.Commands).UpdatePresentationUnitsCommand.Execute(string.Empty);

            // Invalidate the parameters that have been written
            ((Solmera.Dalnoren.Framework.UipTools)base.UipTools).Device.GetParameter("CM_Unit-LengthUnit").Value.Invalidate();
            ((Solmera.Dalnoren.Framework.UipTools)base.UipTools).Device.GetParameter("CM_Unit-VolumeUnit").Value.Invalidate();
            ((Solmera.Dalnoren.Framework.UipTools)base.UipTools).Device.GetParameter("CM_Unit-TemperatureUnit").Value.Invalidate();
            ((Solmera.Dalnoren.Framework.UipTools)base.UipTools).Device.GetParameter("CM_Unit-VelocityUnit").Value.Invalidate();

            // Runs last, so the derived units and the invalidations are already in place when the
            // base callback starts.
            base.ApplyChangesCallback();
        }

        /// <summary>
        /// A forced refresh also reruns the presentation-units command before the base refresh, but
        /// it invalidates no parameters.
        /// </summary>
        protected override void ForceRefreshValuesCallback()
        {
        // Call the presentation units command to update local device parameters that are derived from the volume units parameter
            base.UipTools.Commands.UpdatePresentationUnitsCommand.Execute(string.Empty);
            
            base.ForceRefreshValuesCallback();
        }
    }
}
