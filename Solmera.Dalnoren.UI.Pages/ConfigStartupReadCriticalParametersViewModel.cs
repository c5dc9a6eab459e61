/*
 * Runs a startup step that registers a caller-supplied list of parameter names for reading. After
 * the refresh, a read error shows a modal message and closes the UIP. On success it updates the
 * presentation units, when present, and then hands over to the base refresh callback.
 */
using System;
using System.Collections.Generic;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI.Controls.Dialog;
using Solmera.Dalnoren.UI.Pages;

namespace Solmera.Dalnoren.UI.Pages
{
    public class ConfigStartupReadCriticalParametersViewModel : StartupViewModelBase
    {
        public ConfigStartupReadCriticalParametersViewModel(UipUiTools uipTools, IPage parentPage, StartupInitInfo initInfo, List<string> parameters) : base(uipTools, parentPage, initInfo)
        {
            // A null or empty list registers nothing. Names are passed to AddParameter as given,
            // including any duplicates.
            if (parameters != null && parameters.Count > 0)
            {
                foreach (var parameter in parameters)
                {
                    this.Parameters.AddParameter(parameter, ParameterHandling.Read);
                }
            }
        }

        #region Public properties

        public override string Name
        {
            get
            {
                return NameProvider.StartupReadCriticalParameters;
            }
        }

        #endregion

        protected override void RefreshValuesCallback()
        {
            // The progress dialog is hidden first so that the modal error message replaces it.
            if (this.HasStatusErrorRead)
            {
                base.UipTools.Dialog.Progress.Hide();
                MessageResult result = base.UipTools.Dialog.Message.ShowModal(
                    ResourceManager.FindString("STR_CantInitializeRadarMaster"),
                    ResourceManager.FindString("STR_RadarMasterWillBeClosedCheckConnectionAndTryAgainMsg"),
                    ResourceManager.FindString("STR_ErrorReadingCriticalParametersMsg"),                    
                    MessageButtonPreset.Ok,
                    MessageIcon.Info);

                // The early return skips the unit update and the base callback, so nothing else
                // runs after the UIP is closed.
                base.UipTools.CloseUip();
                return;
            }

            // PresentationUnits may be null, and only then is the update skipped. The update
            // always runs before the base callback.
            if (base.UipTools.PresentationUnits != null)
            {
                base.UipTools.PresentationUnits.Update();
            }

            base.RefreshValuesCallback();
        }
    }
}
