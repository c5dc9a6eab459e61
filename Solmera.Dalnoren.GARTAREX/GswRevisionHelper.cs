using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;
using System;

namespace Solmera.Dalnoren.GARTAREX
{
    public static class GswRevisionHelper
    {
        /// <summary>
        /// Is the connected instrument of the given minimum GSW version or newer?
        /// </summary>
        public static bool IsGswRevisionActual(this UipUiTools uipUiTools, string minimum)
        {
            string connectedGSW = uipUiTools.Device.DeviceInformation.GswRevision;
            // The connected revision's file comes from the physical device, while the minimum's
            // file uses the default location.
            IniFileInfo connectedGSWIniFile = new IniFileInfo($"File_{connectedGSW}.ini", DeviceFileLocationType.PhysicalDevice);
            IniFileInfo minimumIniFile = new IniFileInfo($"File_{minimum}.ini");
            // A zero result, meaning an equal revision, counts as actual.
            return connectedGSWIniFile.CompareTo(minimumIniFile) >= 0;
        }
    }
}
