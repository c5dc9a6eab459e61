using Fdi.DeviceAccess;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.Hart;

namespace Solmera.Dalnoren.Fdi
{
   /// <summary>
   /// FDI connection for HART.
   /// </summary>
   public class FdiHartConnection : FdiConnectionBase
   {
      /// <summary>
      /// C'tor
      /// </summary>
      /// <param name="deviceAccess"></param>
      public FdiHartConnection(IDeviceAccess deviceAccess)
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
         // Stays null when the request is not a HartDataRequest or the reply does not deserialize
         // to HartTransferResultData.
         SendDataResponse result = null;

         HartDataRequest hartRequest = request as HartDataRequest;

         if(hartRequest != null)
         {
            string requestString = Serialization.SerializeToXmlString(new HartTransferSendData
                                                                           {
                                                                              Command = hartRequest.CommandData.CommandNumber, 
                                                                              Request = hartRequest.CommandData.Data
                                                                           });

            string replyString = TransferFdiRequest(requestString);

            HartTransferResultData replyData = Serialization.DeserializeXmlString(replyString, typeof (HartTransferResultData)) as HartTransferResultData;

            if (replyData != null)
            {
               // The XML command is UInt32, and the unchecked cast keeps only the low 16 bits. For
               // example, 70000 becomes 4464. Success is set whenever a reply parsed, whatever its
               // content.
               result = new HartDataResponse(new HartCommandData((ushort)replyData.Command, replyData.Reply), AsyncStatus.Success);
            }
         }

         return result;
      }

      /// <summary>
      /// Creates empty communication request with error codes.
      /// </summary>
      /// <param name="status">The status to return to the calling client
      /// which is one of the AsyncStatus enumeration codes</param>
      /// <returns>Created empty response object.</returns>
      protected override SendDataResponse GetEmptyResponse(AsyncStatus status)
      {
         // A zero-length array rather than null, so readers of the reply data get no null.
         return new HartDataResponse(new HartCommandData(0, new byte[0]), status);
      }
   }
}
