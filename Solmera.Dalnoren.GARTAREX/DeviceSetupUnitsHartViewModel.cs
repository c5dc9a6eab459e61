/*
 * Builds the Units setup page. It registers four unit parameters (length, volume, temperature and
 * velocity) and limits each one to a fixed list of numeric codes, each with a localized label.
 * After changes are applied, or after a forced refresh of values, it runs the presentation-units
 * update command and then hands over to the base class callback.
 */
using System.Collections.Generic;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX
{
    public class DeviceSetupUnitsHartViewModel : DevicePageBase
    {
        public DeviceSetupUnitsHartViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            // Only the localized label key is set here; the Name property below returns its own
            // fixed identifier.
            Label.Reference = "STR_Units";

            // The parameters are registered before the casts below, because those casts look up
            // ValidationInfo under these same keys.
            Parameters.AddParameter("CM_Unit-LengthUnit");
            Parameters.AddParameter("CM_Unit-VolumeUnit");
            Parameters.AddParameter("CM_Unit-TemperatureUnit");
            Parameters.AddParameter("CM_Unit-VelocityUnit");

            // Each entry pairs a numeric device code with a localized string key. Assigning Items
            // limits the selectable choices to exactly these entries, in this display order. The
            // cast throws InvalidCastException if the validation info is not a
            // ValueWithItemsParameterValidation<uint>.
            var items = new List<ParameterValidationEntry<uint>>()
                            {
                                new LocalizedEnumeratedParameterEntry(45, "STR_MetersM"),
                                new LocalizedEnumeratedParameterEntry(48, "STR_CentimetersCm"),
                                new LocalizedEnumeratedParameterEntry(49, "STR_MillimetersMm"),
                                new LocalizedEnumeratedParameterEntry(44, "STR_FeetFt"),
                                new LocalizedEnumeratedParameterEntry(47, "STR_InchesIn")
                            };
            ((ValueWithItemsParameterValidation<uint>)Parameters["CM_Unit-LengthUnit"].ValidationInfo).Items = items;

            // The variable is reused, but each assignment creates a new list, so every parameter
            // keeps its own list instance and none of them share one.
            items = new List<ParameterValidationEntry<uint>>()
                            {
                                new LocalizedEnumeratedParameterEntry(43, "STR_CubicMetersM3"),
                                new LocalizedEnumeratedParameterEntry(41, "STR_LitersL"),
                                new LocalizedEnumeratedParameterEntry(112, "STR_CubicFeetFt3"),
                                new LocalizedEnumeratedParameterEntry(113, "STR_CubicInchesIn3"),
                                new LocalizedEnumeratedParameterEntry(46, "STR_BarrelsBbl"),
                                new LocalizedEnumeratedParameterEntry(40, "STR_UsGallonsUsGal"),
                                new LocalizedEnumeratedParameterEntry(42, "STR_ImperialGallonsImpGal"),
                                new LocalizedEnumeratedParameterEntry(111, "STR_CubicYardsYd3"),
                            };
            ((ValueWithItemsParameterValidation<uint>)Parameters["CM_Unit-VolumeUnit"].ValidationInfo).Items = items;

            // The temperature parameter offers only two choices.
            items = new List<ParameterValidationEntry<uint>>()
                            {
                                new LocalizedEnumeratedParameterEntry(32, "STR_DegreeCelciusDegC"),
                                new LocalizedEnumeratedParameterEntry(33, "STR_DegreeFahrenheitDegF"),
                            };
            ((ValueWithItemsParameterValidation<uint>)Parameters["CM_Unit-TemperatureUnit"].ValidationInfo).Items = items;

            // The velocity list is built the same way, here with five codes.
            items = new List<ParameterValidationEntry<uint>>()
                            {
                                new LocalizedEnumeratedParameterEntry(21, "STR_MetersPerSecondMS"),
                                new LocalizedEnumeratedParameterEntry(120, "STR_MetersPerHourMH"),
                                new LocalizedEnumeratedParameterEntry(20, "STR_FeetPerSecondFtS"),
                                new LocalizedEnumeratedParameterEntry(114, "STR_InchesPerSecondInS"),
                                new LocalizedEnumeratedParameterEntry(115, "STR_InchesPerMinuteInMin")
                            };
            ((ValueWithItemsParameterValidation<uint>)Parameters["CM_Unit-VelocityUnit"].ValidationInfo).Items = items;
        }

        /// <summary>
        /// This is a fixed, non-localized identifier for the page, separate from the STR_Units
        /// label.
        /// </summary>
        public override string Name
        {
            get
            {
                return "Units";
            }
        }
        
        /// <summary>
        /// The update command runs with an empty argument before the base callback. The cast to
        /// R5408UipUiCommands throws InvalidCastException if Commands is some other type.
        /// </summary>
        protected override void ApplyChangesCallback()
        {
            ((R5408UipUiCommands)UipTools.Commands).UpdatePresentationUnitsCommand.Execute(string.Empty);
            base.ApplyChangesCallback();
        }

        protected override void ForceRefreshValuesCallback()
        {
            // A forced refresh repeats the same command-then-base order as applying changes, but
            // without the cast.
            UipTools.Commands.UpdatePresentationUnitsCommand.Execute(string.Empty);
            base.ForceRefreshValuesCallback();
        }
    }
}
