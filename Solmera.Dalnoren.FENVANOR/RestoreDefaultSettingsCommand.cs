/*
 * Swaps the inherited refresh command for one that runs RestoreDefaultSettingsSync on a pool
 * thread. The new command reports that it cannot execute while the device is write-protected.
 */
using System.Threading;
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.FENVANOR
{
    public partial class RestoreDefaultSettingsCommand : RefreshCriticalParametersCommand
    {
        public RestoreDefaultSettingsCommand()
            : base()
        {
            // This replaces the Command that the base constructor had already set to the refresh
            // action.
            Command = new RelayCommand<string>(RestoreDefaultSettingsCommandExecute, RestoreDefaultSettingsCommandCanExecute);
        }

        ////////////////////////////
        // Command event handlers //
        ////////////////////////////

        private void RestoreDefaultSettingsCommandExecute(string str)
        {
            ThreadPool.QueueUserWorkItem(obj => RestoreDefaultSettingsSync());
        }

        private bool RestoreDefaultSettingsCommandCanExecute(object param)
        {
            // This is checked against the current options each time the command asks, so it
            // follows later changes to write protection.
            return !UipTools.Device.Options.IsWriteProtected;
        }
    }
}
