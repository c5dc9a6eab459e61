/*
 * Builds the Expert Options device page from the device's full parameter set. Read-only registers
 * go to a non-editable page and read-write registers go to an editable page, and a device command
 * page follows them. Both register pages share one map of display masks, and each gets a dynamic
 * unit handler created from the device. Navigate picks a child page from the second
 * backslash-separated path segment. Applying changes shows a progress dialog that the completion
 * callback hides.
 */
namespace Solmera.Dalnoren.FENVANOR
{
    using System.Collections.Generic;
    using System.Linq;

    using Solmera.Dalnoren.Framework;
    using Solmera.Dalnoren.UI;
    using Solmera.Dalnoren.UI.Pages;

    public class ExpertOptionsViewModel : DevicePageBase
    {
        #region Constructors and Destructors

        public ExpertOptionsViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            Label.Reference = "STR_ExpertOptions";

            // Display masks are keyed by parameter name and passed to both register pages. "F6"
            // and "F3" have the form of .NET fixed-point format strings with six and three
            // decimals.
            var displayMasks = new Dictionary<string, string>()
                {
                    // ReSharper disable StringLiteralTypo
                    { "PM_Echo-ET_CeaseVelocity", "F6" },
                    { "PM_Echo-EVLV_MovingEchoLim", "F6" },
                    { "PM_DistCorr-DistTempCorrTbl.Corr0", "F6" },
                    { "PM_DistCorr-DistTempCorrTbl.Corr1", "F6" },
                    { "PM_DistCorr-DistTempCorrTbl.Corr2", "F6" },
                    { "PM_DistCorr-DistTempCorrTbl.Corr3", "F6" },
                    { "PM_DistCorr-DistTempCorrTbl.Corr4", "F6" },
                    { "PM_DistCorr-DistTempCorrTbl.Corr5", "F6" },
                    { "PM_DistCorr-DistTempCorrTbl.Corr6", "F6" },
                    { "PM_DistCorr-DistTempCorrTbl.Corr7", "F6" },
                    { "PM_DistCorr-DistTempCorrTbl.Corr8", "F6" },
                    { "PM_DistCorr-DistTempCorrTbl.Corr9", "F6" },
                    { "PM_Tracker-EchoDistFiltFactor", "F6" },
                    { "PM_Sip-SQM_FiltTimeConst", "F6" },
                    { "PM_Sip-HLA_MaxAllowedLevelRate", "F6" },
                    { "PM_MeasVarStaticInfo-SigStr_MinSpan", "F3" },
                    { "PM_MeasVarStaticInfo-PercRange1_MinSpan", "F3" },
                    { "PM_MeasVarStaticInfo-PercRange2_MinSpan", "F3" },
                    { "PM_MeasVarStaticInfo-IntTemp_MinSpan", "F3" },

                    // ReSharper restore StringLiteralTypo
                };

            // Both loops below read this one result. The as-cast skips entries whose value is not
            // an IRegister, and a register whose type is neither ReadOnly nor ReadWrite lands on
            // neither page.
            var registers = UipTools.Device.GetAllParameters();

            var inputRegisters = new List<IRegister>();
            foreach (var parameter in registers)
            {
                var register = parameter.Value as IRegister;
                if (register != null && register.RegisterInfo.RegisterType == RegisterType.ReadOnly)
                {
                    inputRegisters.Add(register);
                }
            }

            // Only this page has editing disabled, and unlike the holding page it gets no
            // presentation-unit refresh triggers.
            var readonlyPages =
                new RegistersViewModelBuilder(this.UipTools, this, "InputRegisters").SetDisplayMasks(displayMasks).SetRegisters(inputRegisters).DisableEditing()
                    .SetPageLabelReference("STR_InputRegisters");
            var readonlyPage =
                readonlyPages.SetDynamicUnitsHadler(
                    DynamicUnitParameterProvider.CreateDynamicUnitHandler(this.UipTools.Device)).Build();
                        // Added first, so it is Pages[0] and becomes the initial page below.
                        Pages.Add(readonlyPage);

            var holdingRegisters = new List<IRegister>();
            foreach (var parameter in registers)
            {
                var register = parameter.Value as IRegister;
                if (register != null && register.RegisterInfo.RegisterType == RegisterType.ReadWrite)
                {
                    holdingRegisters.Add(register);
                }
            }

            // These unit settings are given as refresh triggers to the holding page only.
            var settingsUnitParameters = new[]
                                             {
                                                 // ReSharper disable StringLiteralTypo
                                                 "CM_Unit-LengthUnit", 
                                                 "CM_Unit-VolumeUnit", 
                                                 "CM_Unit-TemperatureUnit", 
                                                 "CM_Unit-VelocityUnit"
                                                 // ReSharper restore StringLiteralTypo
                                             };

            var holdingPages =
                new RegistersViewModelBuilder(this.UipTools, this, "HoldingRegisters").SetDisplayMasks(displayMasks).SetRegisters(holdingRegisters).SetPageLabelReference("STR_HoldingRegisters")
                    .SetPresentationUnitsRefreshTriggers(settingsUnitParameters);
            var holdingPage =
                holdingPages.SetDynamicUnitsHadler(
                    DynamicUnitParameterProvider.CreateDynamicUnitHandler(this.UipTools.Device)).Build();
                        Pages.Add(holdingPage);

                        // The command page comes third, after both register pages.
                        Pages.Add(new RunDeviceCommandViewModel(this.UipTools, this));

            CurrentPageInternal = Pages[0];
        }

        #endregion

        #region Public Properties

        public override string Name
        {
            get
            {
                return "ExpertOptions";
            }
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Only the second path segment is used. For "ExpertOptions\HoldingRegisters", the child
        /// page whose Name equals "HoldingRegisters" becomes current. The first segment is not
        /// compared with Name and later segments are ignored. A path with no backslash, or with no
        /// matching page, leaves the current page unchanged.
        /// </summary>
        public override void Navigate(string path, bool isBackAvailable, IPage currentPage, List<PathElement> history)
        {
            string[] queries = path.Split(new[] { '\\' });

            if (queries.Count() > 1)
            {
                foreach (IPage page in Pages)
                {
                    if (page.Name == queries[1])
                    {
                        CurrentPageInternal = page;
                        // If two pages share a name, the first match in Pages wins.
                        break;
                    }
                }
            }

            // The base receives an empty path, so it does not act again on the segments handled
            // here.
            base.Navigate(string.Empty, isBackAvailable, currentPage, history);
        }

        #endregion

        #region Methods

        protected override void ApplyChangesCommandExecute(string str)
        {
            // Progress is shown before the base call starts applying, and ApplyChangesCallback
            // hides it.
            UipTools.Dialog.Progress.Show();

            base.ApplyChangesCommandExecute(str);
        }

        protected override void ApplyChangesCallback()
        {
            // Closes the dialog opened in ApplyChangesCommandExecute before the base callback
            // runs.
            this.UipTools.Dialog.Progress.Hide();

            base.ApplyChangesCallback();
        }

        #endregion
    }
}
