/*
 * Builds the tabbed Level Setup page from six child pages in a fixed order: geometry, environment,
 * volume, scaled variable, antenna and advanced. Tank parameters are registered first. Builders
 * then produce the geometry, environment, volume and advanced pages, each told which device
 * parameter names feed each role. The scaled-variable and antenna pages are constructed directly.
 * The advanced page is also kept in a field, and the geometry page is selected at the end.
 */
namespace Solmera.Dalnoren.FENVANOR
{
    using Solmera.Dalnoren.UI;
    using Solmera.Dalnoren.UI.Controls;
    using Solmera.Dalnoren.UI.Pages;
    using System;
    using System.Collections.Generic;
    using System.Windows;

    public class LevelSetupViewModel : TabbedDevicePageBase
    {
        #region Fields

        private readonly LevelSetupAdvancedViewModel advancedViewModel;

        #endregion

        #region Constructors and Destructors

        public LevelSetupViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            Label.Reference = "STR_LevelSetup";

            #region Parameters for the pages

            // Geometry / Environment / Volume
            Parameters.AddParameter("PM_Tank-ReferenceHeight");
            // The builders below refer to parameters only by these name strings, so a renamed
            // parameter must be changed in every call that uses it.
            Parameters.AddParameter("PM_Tank-ReferenceOffset");
            Parameters.AddParameter("PM_Tank-BottomOffset");
            Parameters.AddParameter("PM_Tank-AntennaType");
            Parameters.AddParameter("PM_Tank-MountingType");
            Parameters.AddParameter("PM_Tank-TankShape");
            Parameters.AddParameter("PM_Tank-TankTopShape");
            Parameters.AddParameter("PM_Tank-TankBottomShape");
            Parameters.AddParameter("PM_Tank-TankEndShape");
            Parameters.AddParameter("PM_Tank-TankShapeHeight");
            Parameters.AddParameter("PM_Tank-TankShapeWidth");
            Parameters.AddParameter("PM_Tank-TankShapeLength");
            Parameters.AddParameter("PM_Tank-TopShapeHeight");
            Parameters.AddParameter("PM_Tank-BottomShapeHeight");
            Parameters.AddParameter("PM_Tank-EndShapeLength");
            Parameters.AddParameter("PM_Tank-ProductType");

            #endregion

            #region Geometry

            // geometry page
            var geometryViewModelBuilder =
                new LevelSetupGeometryViewModelBuilder(UipTools, this).SetAntennaParameters(
                        "PM_Tank-AntennaType", 
                        null, 
                        "PM_Tank-MountingType", 
                        false)
                    .SetDeviceControlInformation(
                        DeviceControlTransmitterHeadType.Rtt15, 
                        new DeviceControlInformationProvider())
                    .SetConfigAndBottomOffset("PM_Sip-SipConfig", "PM_Tank-BottomOffset")
                    .SetEndShapeParameters("PM_Tank-TankEndShape", "PM_Tank-EndShapeLength")
                    .SetHeightParameters("PM_Tank-TankShapeHeight", "PM_Tank-TopShapeHeight", "PM_Tank-BottomShapeHeight")
                    .SetReferenceParameters("PM_Tank-ReferenceHeight", "PM_Tank-ReferenceOffset")
                    .SetShapeParameters("PM_Tank-TankShape", "PM_Tank-TankTopShape", "PM_Tank-TankBottomShape")
                    .SetSizingParameters(null, "PM_Tank-TankShapeWidth", "PM_Tank-TankShapeLength");

            var geometryViewModel = geometryViewModelBuilder.Build();
            // Geometry is added first, so it is index 0 and the initial tab.
            Pages.Add(geometryViewModel);

            #endregion

            #region Environment

            // Argument order follows each builder's own signature, not a shared one. The end-shape
            // pair is given here as length then shape, the reverse of the geometry builder.
            var environmentViewModelBuilder =
                new LevelSetupEnvironmentViewModelBuilder(UipTools, this, "PM_Tank-MaxLevelRate")
                    .SetAntennaParameters(
                        "PM_Tank-AntennaType", 
                        null, 
                        "PM_Tank-MountingType")
                    .SetDeviceControlInformation(
                        DeviceControlTransmitterHeadType.Rtt15, 
                        new DeviceControlInformationProvider())
                    .SetEndShapeParameters("PM_Tank-EndShapeLength", "PM_Tank-TankEndShape")
                    .SetHeightParameters("PM_Tank-ReferenceHeight", "PM_Tank-TankShapeHeight")
                    .SetProductParameters(
                        "PM_Tank-ProductType", 
                        "PM_Tank-TankEnvironment", 
                        "PM_Tank-ProductDielecRange")
                    .SetShapeParameters("PM_Tank-TankShapeWidth", "PM_Tank-TankShape")
                    .SetTankBottomParameters("PM_Tank-BottomOffset", "PM_Tank-BottomShapeHeight", "PM_Tank-TankBottomShape")
                    .SetTopShapeParameters("PM_Tank-TopShapeHeight", "PM_Tank-TankTopShape")
                    .SetElementsVisibility(true, true);

            var environmentViewModel = environmentViewModelBuilder.Build();
            Pages.Add(environmentViewModel);

            #endregion

            #region Volume

            // build strapping point params
            IList<StringPair> strappingPointParams = new StringPair[50];
            // Index i - 1 holds the level and volume names for point i. For i = 3 these are
            // "PM_Volume-StrapPointLevel3" and "PM_Volume-StrapPointVolume3" at index 2, giving 50
            // pairs in all.
            for (int i = 1; i <= 50; i++)
            {
                strappingPointParams[i - 1] = new StringPair(
                    string.Format("PM_Volume-StrapPointLevel{0}", i), string.Format("PM_Volume-StrapPointVolume{0}", i));
            }

            // The strapping table goes in with its count parameter PM_Volume-NofStrapPoints, while
            // the array always holds 50 pairs.
            var volumeViewModelBuilder =
                new LevelSetupVolumeViewModelBuilder(UipTools, this).SetAntennaParameters(
                        "PM_Tank-AntennaType", 
                        null, 
                        "PM_Tank-MountingType")
                    .SetDeviceControlInformation(
                        DeviceControlTransmitterHeadType.Rtt15, 
                        new DeviceControlInformationProvider())
                    .SetHeightParameters(
                        "PM_Tank-ReferenceHeight", "PM_Tank-TankShapeHeight", "PM_Tank-BottomShapeHeight")
                    .SetLengthParameters("PM_Tank-EndShapeLength", "PM_Tank-TankShapeLength")
                    .SetShapeParameters("PM_Tank-TankShape", "PM_Tank-TankBottomShape", "PM_Tank-TankEndShape")
                    .SetSizingParameters("PM_Tank-BottomOffset", "PM_Tank-TankShapeWidth")
                    .SetStrappingPointParameters("PM_Volume-NofStrapPoints", strappingPointParams)
                    .SetTankTopParameters("PM_Tank-TankTopShape", "PM_Tank-TopShapeHeight")
                    .SetVolumeParameters(
                        "PM_Volume-VolCalcMethod", "PM_Volume-VolumeOffset", "VolumeTableStatusLocal");

            var volumeViewModel = volumeViewModelBuilder.Build();
            Pages.Add(volumeViewModel);

            #endregion

            #region Scaled Variable

            // Built without a builder. This page registers its own scaled-variable parameters in
            // its constructor.
            Pages.Add(new LevelSetupScaledVariableViewModel(this.UipTools, this));

            #endregion

            // The antenna page is fifth, between scaled variable and advanced.
            Pages.Add(new GsAntennaViewModel(this.UipTools, this, false));

            // CM_Display-UserVarUnit, bound here as the user variable unit, is the same parameter
            // the scaled-variable page uses for user-defined points.
            var advancedBuilder =
                new LevelSetupAdvancedViewModelBuilder(UipTools, this).SetUserDefinedVariable(
                        "CM_DvValues-UserDefVariable_Value", "CM_Display-UserVarUnit", "CM_Display-UserVarName")
                    .SetTankUserLevelOffset("PM_Tank-UserLevelOffset")
                    .SetUserDefSourceIreg("PM_MeasVars-UserDef_SourceIreg")
                    .SetSmartProofTest(true);

            // Stored in advancedViewModel and also added as the last tab.
            advancedViewModel = advancedBuilder.Build();
            Pages.Add(advancedViewModel);

            // Selects the geometry page, the first one added.
            CurrentPageInternal = Pages[0];
        }

        #endregion

        #region Public Properties

        public override string Name
        {
            get
            {
                return "LevelSetup";
            }
        }

        #endregion
    }
}
