using System;
using System.Collections.Generic;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.Hart
{
    /// <summary>
    /// The IHartFieldDevice interface defines the base methods required for a HART Field Device.
    /// </summary>
    public interface IHartFieldDevice : IFieldDevice
    {
        /// <summary>
        /// The BeginSendHartData method asynchronously sends a message to the device.
        /// </summary>
        /// <param name="hartRequest">A List of type HartDataRequest comprising a HART request.</param>
        /// <param name="priority">The priority of the command.</param>
        /// <param name="callback">An AsyncCallback method called when to send a response to the caller.</param>
        /// <param name="asyncState">A user-provided object that distinguishes this particular asynchronous request from other requests.</param>
        /// <returns>An IAsyncResult that represents the asynchronous operation while awaiting the response from the Field Device.</returns>
        IAsyncResult BeginSendHartData(List<HartDataRequest> hartRequest, QueuePriority priority, AsyncCallback callback, object asyncState);

        /// <summary>
        /// The EndSendHartData method completes an asynchronous request to send data to the device.
        /// </summary>
        /// <param name="asyncResult">The IAsyncResult returned by BeginSendHartData.</param>
        /// <returns>A List of type HartDataResponses.</returns>
        List<HartDataResponse> EndSendHartData(IAsyncResult asyncResult);

        /// <summary>
        /// The CancelSendHartData method cancels an asynchronous request to send data to the device.
        /// </summary>
        /// <param name="asyncResult">The IAsyncResult returned by BeginSendHartData.</param>
        void CancelSendHartData(IAsyncResult asyncResult);

        /// <summary>
        /// The SendHartData method sends a message to the device.
        /// </summary>
        /// <param name="hartRequest">A List of HartDataRequest Objects comprising a HART request.</param>
        /// <param name="priority">The priority of the command.</param>
        /// <returns>A List of Hart Data Responses from the Field Device.</returns>
        List<HartDataResponse> SendHartData(List<HartDataRequest> hartRequest, QueuePriority priority);

        /// <summary>
        /// The SendHartData method sends a message to the device.
        /// </summary>
        /// <param name="hartRequest">A List of HartDataRequest Objects comprising a HART request.</param>
        /// <param name="priority">The priority of the command.</param>
        /// <param name="timeout">The amount of time (in milliseconds) to wait for a response from the Field Device.</param>
        /// <returns>A List of Hart Data Responses from the Field Device.</returns>        
        List<HartDataResponse> SendHartData(List<HartDataRequest> hartRequest, QueuePriority priority, int timeout);
    }
}
