namespace Solmera.Dalnoren.GARTAREX
{
    /// <summary>
    /// Parameter names, and parts of parameter names, of the R5408 device that the low user-defined alert setup
    /// page (<see cref="AlertSetupLowUserDefinedViewModel"/>) builds its parameter names from.
    /// The other pages name the same parameters as string literals ("CM_Display-ScaledVarUnit", ...).
    /// </summary>
    public class R5408Constants
    {
        /// <summary>
        /// The register block (key) of the scaled variable's unit: with <see cref="ParamIDScaledVariableUnit"/>
        /// it names "CM_Display-ScaledVarUnit".
        /// </summary>
        public const string ParamIDGenericKey = "CM_Display";

        /// <summary>
        /// The register block (key) of the display settings: with <see cref="ParamIDUserVariableUnit"/>
        /// it names "CM_Display-UserVarUnit".
        /// </summary>
        public const string ParamIDDisplayKey = "CM_Display";

        /// <summary>
        /// The scaled variable's unit within its register block.
        /// </summary>
        public const string ParamIDScaledVariableUnit = "ScaledVarUnit";

        /// <summary>
        /// The user-defined variable's unit within its register block.
        /// </summary>
        public const string ParamIDUserVariableUnit = "UserVarUnit";

        /// <summary>
        /// The device variable that the low user-defined alert watches (its source device variable): the page
        /// checks it against the purchased options when it loads.
        /// </summary>
        public const string ParamIDPVSourceDVVariable = "PM_MeasVars-UDA_Low_SourceDV";

        /// <summary>
        /// The variable selection whose secondary quality information the page clears when it unloads: the same
        /// source device variable as <see cref="ParamIDPVSourceDVVariable"/>.
        /// </summary>
        public const string ParamIDPVVariable = ParamIDPVSourceDVVariable;

        /// <summary>
        /// The UI-side parameter that holds the device unit of the low alert's limit and deadband.
        /// </summary>
        public const string UIParamIDDeviceLowAlertRangeUnit = "DeviceLowAlertRangeUnit";

        /// <summary>
        /// The UI-side parameter that holds the presentation unit of the low alert's limit and deadband.
        /// </summary>
        public const string UIParamIDPresentationLowAlertRangeUnit = "PresentationLowAlertRangeUnit";
    }
}
