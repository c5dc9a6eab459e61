/*
 * Extends IFieldDevice with sending a list of Fieldbus data requests at a queue priority and
 * getting a list of responses back. The IAsyncResult from BeginSendFieldbusData is passed to
 * EndSendFieldbusData for the responses, or to CancelSendFieldbusData. SendFieldbusData is the
 * synchronous form, with an optional timeout.
 */
using System;
using System.Collections.Generic;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.Fieldbus
{
    public interface IFieldbusFieldDevice : IFieldDevice
    {
        IAsyncResult BeginSendFieldbusData(List<FieldbusDataRequest> fieldbusRequest, QueuePriority priority,
                                           AsyncCallback callback, Object asyncState);

        List<FieldbusDataResponse> EndSendFieldbusData(IAsyncResult asyncResult);
        void CancelSendFieldbusData(IAsyncResult asyncResult);

        List<FieldbusDataResponse> SendFieldbusData(List<FieldbusDataRequest> fieldbusRequest, QueuePriority priority);
        List<FieldbusDataResponse> SendFieldbusData(List<FieldbusDataRequest> fieldbusRequest, QueuePriority priority, int timeout);
    }
}
