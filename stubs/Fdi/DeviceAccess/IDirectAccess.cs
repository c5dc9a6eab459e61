// Stand-in for the FDI host interface (not the vendor's code), written from its callers in this repository.
// Callers: FdiConnectionBase (InternalConnect, Disconnect, TransferFdiRequest).

using System;

namespace Fdi.DeviceAccess
{
    /// <summary>
    /// Direct access to the device: opens a communication channel and transfers protocol messages as XML.
    /// </summary>
    public interface IDirectAccess
    {
        /// <summary>
        /// Starts to open the direct access channel.
        /// </summary>
        /// <param name="accessContext">The context the channel is opened for (the callers pass "DA").</param>
        /// <param name="callback">Called when the operation has completed.</param>
        /// <param name="asyncState">User state of the operation.</param>
        /// <returns>The pending operation.</returns>
        IAsyncResult BeginInitDirectAccess(string accessContext, AsyncCallback callback, object asyncState);

        /// <summary>
        /// Ends the operation started with <see cref="BeginInitDirectAccess"/>; throws if the channel could not be opened.
        /// </summary>
        /// <param name="asyncResult">The operation returned by <see cref="BeginInitDirectAccess"/>.</param>
        void EndInitDirectAccess(IAsyncResult asyncResult);

        /// <summary>
        /// Starts to close the direct access channel.
        /// </summary>
        /// <param name="force">The callers pass true.</param>
        /// <param name="callback">Called when the operation has completed.</param>
        /// <param name="asyncState">User state of the operation.</param>
        /// <returns>The pending operation.</returns>
        IAsyncResult BeginExitDirectAccess(bool force, AsyncCallback callback, object asyncState);

        /// <summary>
        /// Ends the operation started with <see cref="BeginExitDirectAccess"/>.
        /// </summary>
        /// <param name="asyncResult">The operation returned by <see cref="BeginExitDirectAccess"/>.</param>
        void EndExitDirectAccess(IAsyncResult asyncResult);

        /// <summary>
        /// Starts to transfer one request (protocol profile XML) to the device.
        /// </summary>
        /// <param name="sendData">The request XML.</param>
        /// <param name="callback">Called when the operation has completed.</param>
        /// <param name="asyncState">User state of the operation.</param>
        /// <returns>The pending operation.</returns>
        IAsyncResult BeginTransfer(string sendData, AsyncCallback callback, object asyncState);

        /// <summary>
        /// Ends a transfer started with <see cref="BeginTransfer"/>.
        /// </summary>
        /// <param name="asyncResult">The operation returned by <see cref="BeginTransfer"/>.</param>
        /// <returns>The reply XML of the device.</returns>
        string EndTransfer(IAsyncResult asyncResult);
    }
}
