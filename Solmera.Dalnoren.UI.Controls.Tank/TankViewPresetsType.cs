using Solmera.Dalnoren.Framework;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Solmera.Dalnoren.UI.Controls.Tank
{
    /// <summary>
    /// The base values run from 0 to 9, and every further name aliases one of them. Enum.ToString
    /// on such a value may return any alias, so compare values rather than names, and list one name
    /// per value in a switch.
    /// </summary>
    public enum TankViewPresetsType
    {
        /// <summary>
        /// ConfigureFewer is 0, the value of an unset field. Default, Empty and
        /// PipeWidthDepthHeight also equal it.
        /// </summary>
        ConfigureFewer = 0,
        ConfigureMore = 1,
        ConfigureLevelRange = 2,
        ConfigureProduct = 3,
        ShowOnlyTank = 4,
        ShowTankWithVariables = 5,
        /// <summary>
        /// Nine names share this value, so the steps of the verify level page and of the proof
        /// tests cannot be told apart by preset alone.
        /// </summary>
        VerifyLevel = 6,
        SmartEchoLevel = 7,
        SmartEchoLevelTest = 8,
        PercRangeLevel = 9,

        /// <summary>
        /// The geometry page's first view, before "more options" (same as <see cref="ConfigureFewer"/>).
        /// </summary>
        PipeWidthDepthHeight = ConfigureFewer,

        /// <summary>
        /// The geometry page's view with more options (same as <see cref="ConfigureMore"/>).
        /// </summary>
        Height = ConfigureMore,

        /// <summary>
        /// The verify level page (same as <see cref="VerifyLevel"/>).
        /// </summary>
        ValidateLevelInStillpipe = VerifyLevel,

        /// <summary>
        /// The verify level page at its level offset step (same as <see cref="VerifyLevel"/>).
        /// </summary>
        ValidateLevelOffsetInStillpipe = VerifyLevel,

        // Names used by the GARTAREX pages and configuration report.

        /// <summary>
        /// The geometry page's first view (same as <see cref="ConfigureFewer"/>).
        /// </summary>
        Default = ConfigureFewer,

        /// <summary>
        /// The geometry page's view with all dimensions (same as <see cref="ConfigureMore"/>).
        /// </summary>
        Full = ConfigureMore,

        /// <summary>
        /// The tank with its dimensions, as the configuration report draws it (same as <see cref="ConfigureMore"/>).
        /// </summary>
        Geometry = ConfigureMore,

        /// <summary>
        /// The tank with its variables, as the configuration report draws it (same as <see cref="ShowTankWithVariables"/>).
        /// </summary>
        Overview = ShowTankWithVariables,

        /// <summary>
        /// The tank alone, a proof test step's view before the step chooses one (same as <see cref="ShowOnlyTank"/>).
        /// </summary>
        Tank1 = ShowOnlyTank,

        /// <summary>
        /// The verify level page at the actual level (same as <see cref="VerifyLevel"/>).
        /// </summary>
        VerifyLevelActualLevel = VerifyLevel,

        /// <summary>
        /// A proof test step that compares the device's level with an independent measurement (same as <see cref="VerifyLevel"/>).
        /// </summary>
        LevelCalibrationMeasuredValue = VerifyLevel,

        /// <summary>
        /// The first independent level measurement of a proof test (same as <see cref="VerifyLevel"/>).
        /// </summary>
        ProofTestIndependentOne = VerifyLevel,

        /// <summary>
        /// The second independent level measurement of a proof test (same as <see cref="VerifyLevel"/>).
        /// </summary>
        ProofTestIndependentTwo = VerifyLevel,

        /// <summary>
        /// The measured value steps of the proof tests C and D (same as <see cref="VerifyLevel"/>).
        /// </summary>
        MeasurementVerificationFeatureC_Case5 = VerifyLevel,

        /// <summary>
        /// The Smart Echo level test steps of a proof test (same as <see cref="SmartEchoLevelTest"/>).
        /// </summary>
        SmartEctrl = SmartEchoLevelTest,

        // Names used by the FENVANOR configuration report.

        /// <summary>
        /// The tank with its variables, as the configuration report draws it (same as <see cref="ShowTankWithVariables"/>).
        /// </summary>
        OverView = ShowTankWithVariables,

        /// <summary>
        /// The tank with its dimensions, as the configuration report draws it (same as <see cref="ConfigureMore"/>).
        /// </summary>
        EditView = ConfigureMore,

        /// <summary>
        /// The geometry page's first view (same as <see cref="ConfigureFewer"/>).
        /// </summary>
        Empty = ConfigureFewer
    }
}
