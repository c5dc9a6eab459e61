/*
 * Builds the Smart Proof Test page as a container that holds at most one child page. The child is
 * chosen from the value read from CM_HART-HartVersion and two revision checks. The alert map,
 * alert count mask and option names passed in go into whichever builder is chosen. The first
 * child, if any, becomes the current page.
 */
using System.Collections.Generic;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Pages;

namespace Solmera.Dalnoren.GARTAREX.Pages
{
    /// <summary>
    ///     Proof test and verification view model.
    /// </summary>
    public class ProofTestAndVerificationViewModel : DevicePageBase
    {
        #region Public Properties

        /// <inheritdoc />
        public override string Name { get; } = "ProofTest";
        #endregion Public Properties

        #region Constructors and Finalizers

        /// <summary>
        ///     Initializes a new instance of the <see cref="ProofTestAndVerificationViewModel" /> class.
        /// </summary>
        public ProofTestAndVerificationViewModel(UipUiTools uipTools, IPage parentPage,
            Dictionary<int, uint> alertMap, uint alertsCountMask) : base(uipTools, parentPage)
        {
            // The parameter is registered and RefreshValue is requested before the cast below
            // reads its ValidatedDisplayValueConverted.
            Parameters.AddParameter("CM_HART-HartVersion");
            Parameters["CM_HART-HartVersion"].RefreshValue();

            Label.Reference = "STR_SmartProofTest";

            var uOutHartVersion = (uint)Parameters["CM_HART-HartVersion"].ValidatedDisplayValueConverted;
            var isSmartProofTestInGswVersion = GswRevisionHelper.IsGswRevisionActual(UipTools, "1D0");

            // A value of 0 adds no child page, so Pages stays empty and no current page is set.
            if (uOutHartVersion != 0)
            {
                // Value 7 with the "1D0" check true gets the verification page with all four
                // builder parts, including multidrop mask 4 and the analog output status register.
                if (isSmartProofTestInGswVersion && uOutHartVersion == 7)
                {
                    this.Pages.Add(new ProofTestVerificationViewModelBuilder(UipTools, this)
                        .AlertInformation(alertMap, alertsCountMask, "AlertBitTree-AlertSummary")
                        .DeviceOptions("DeviceInfo-SwFuncActive", "IsOptionHighLevelVerificationEnabled")
                        .AnalogOutputStatus(4)
                        .AnalogOutputRegisters("AoutInfo-AoutStatus")
                        .Build());
                }
                else if ((isSmartProofTestInGswVersion && uOutHartVersion == 6) || GswRevisionHelper.IsGswRevisionActual(UipTools, "1C0"))
                {
                    // Reached for value 6 with the "1D0" check true, or whenever the "1C0" check
                    // is true, including value 7 when "1D0" is false. This page gets only the
                    // alert and option parts. Any other non-zero value with both checks false adds
                    // nothing.
                    this.Pages.Add(new ProofTestViewModelBuilder(this.UipTools, this)
                        .AlertInformation(alertMap, alertsCountMask, "AlertBitTree-AlertSummary")
                        .DeviceOptions("DeviceInfo-SwFuncActive", "IsOptionHighLevelVerificationEnabled")
                        .Build());
                }
            }

            // Only the first child becomes current; with no child, CurrentPageInternal is left
            // unchanged.
            if (this.Pages.Count > 0)
            {
                this.CurrentPageInternal = this.Pages[0];
            }
        }
        #endregion Constructors and Finalizers
    }
}
