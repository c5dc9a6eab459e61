using Fdi.DeviceAccess;
using Solmera.Dalnoren.Fieldbus;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.Fdi
{
    /// <summary>
    /// FDI connection for Fieldbus Foundation.
    /// </summary>
    public class FdiFieldbusConnection : FdiConnectionBase
    {
        /// <summary>
        /// C'tor
        /// </summary>
        /// <param name="deviceAccess"></param>
        public FdiFieldbusConnection(IDeviceAccess deviceAccess) 
            : base(deviceAccess)
        {
        }

        /// <summary>
        /// Processes single FDI request and server's answer.
        /// </summary>
        /// <param name="request">Request.</param>
        /// <returns>Response.</returns>
        protected override SendDataResponse ProcessFdiRequestItem(SendDataRequest request)
        {
            // Stays null when the request is not a FieldbusDataRequest or the reply does not
            // deserialize to FieldbusReceiveData.
            SendDataResponse responseData = null;

            FieldbusDataRequest fieldbusRequestData = request as FieldbusDataRequest;
            if (fieldbusRequestData != null)
            {
                string requestString = Serialization.SerializeToXmlString(new FieldbusTransferSendData
                {
                    OdIndex = fieldbusRequestData.CommandData.ParameterIndex,
                    OdSubIndex = fieldbusRequestData.CommandData.ParameterSubIndex,
                    Operation = ConvertOperationEnum(fieldbusRequestData.CommandData.OperationType),
                    Data = fieldbusRequestData.CommandData.Data
                });

                string replyString = TransferFdiRequest(requestString);

                // The as cast yields null for any other result type, so no response is built.
                FieldbusReceiveData replyData = Serialization.DeserializeXmlString(replyString, typeof(FieldbusReceiveData)) as FieldbusReceiveData;

                if (replyData != null)
                {
                    // Status is Success whenever a reply parsed, and device errors travel only in
                    // the codes. A missing ResponseCode element gives 0, 0 and an empty
                    // description, the same values as GetEmptyResponse.
                    responseData = new FieldbusDataResponse(
                        new FieldbusReceiveCommandData(
                          replyData.ResponseCode == null ? (ushort)0 : replyData.ResponseCode.ErrorClass,
                          replyData.ResponseCode == null ? (short)0 : replyData.ResponseCode.AdditionalCode,
                          replyData.ResponseCode == null ? string.Empty : replyData.ResponseCode.AdditionalDescription,
                          replyData.Data),
                        AsyncStatus.Success);
                }
            }

            return responseData;
        }

        /// <summary>
        /// Creates empty communication request with error codes.
        /// </summary>
        /// <param name="status">The status to return to the calling client
        /// which is one of the AsyncStatus enumeration codes</param>
        /// <returns>Created empty response object.</returns>
        protected override SendDataResponse GetEmptyResponse(AsyncStatus status)
        {
            return new FieldbusDataResponse(new FieldbusReceiveCommandData(0, 0, string.Empty), status);
        }

        /// <summary>
        /// Converts type of the operation into FDI format.
        /// </summary>
        /// <param name="typeOperation">Operation type in DALNOREN format.</param>
        /// <returns>Operation type in FDI format.</returns>
        private FieldbusOperation ConvertOperationEnum(Solmera.Dalnoren.Fieldbus.FieldbusOperation typeOperation)
        {
            // The unqualified FieldbusOperation is the XML enum declared in this namespace. The
            // qualified one is the caller's enum of the same name.
            switch (typeOperation)
            {
                case Solmera.Dalnoren.Fieldbus.FieldbusOperation.GetOd:
                    return FieldbusOperation.GETOD;
                case Solmera.Dalnoren.Fieldbus.FieldbusOperation.Read:
                    return FieldbusOperation.READ;
                case Solmera.Dalnoren.Fieldbus.FieldbusOperation.Write:
                    return FieldbusOperation.WRITE;
                // Any operation value not listed is sent as READ rather than rejected.
                default:
                    return FieldbusOperation.READ;
            }
        }
    }
}
