// Stand-in for the FDI host interface (not the vendor's code), written from its callers in this repository.
// Callers: UserInterfaceBase implements it. Its members are the ones a host calls to run a UIP
// (Init, BeginClose, EndClose, as UserInterfaceBase declares them); the stand-in host program calls them.

using System;
using System.Globalization;
using Fdi.DeviceAccess;
using Fdi.Frame;

namespace Fdi.Dtm.Ui
{
    /// <summary>
    /// The interface of a UIP that the host uses to start and close it.
    /// </summary>
    public interface IDtmUiFunction
    {
        /// <summary>
        /// Initializes the UIP.
        /// </summary>
        /// <param name="deviceAccess">Access to the device.</param>
        /// <param name="frame">The host's frame.</param>
        /// <param name="closeMeRequestCallback">Called by the UIP to ask to be closed.</param>
        /// <param name="context">The start context.</param>
        /// <param name="currentCountry">The host's country.</param>
        /// <param name="currentCulture">The host's culture.</param>
        void Init(IDeviceAccess deviceAccess,
                  IFrame frame,
                  CloseMeRequestHandler closeMeRequestCallback,
                  Context context,
                  RegionInfo currentCountry,
                  CultureInfo currentCulture);

        /// <summary>
        /// Starts to close the UIP.
        /// </summary>
        /// <param name="progress">Receives the progress of closing; may be null.</param>
        /// <param name="callback">Called when the UIP has closed.</param>
        /// <param name="asyncState">User state of the operation.</param>
        /// <returns>The pending operation.</returns>
        IAsyncResult BeginClose(ProgressCallback progress, AsyncCallback callback, object asyncState);

        /// <summary>
        /// Waits for the end of closing started with <see cref="BeginClose"/>.
        /// </summary>
        /// <param name="asyncResult">The operation returned by <see cref="BeginClose"/>.</param>
        void EndClose(IAsyncResult asyncResult);
    }
}
