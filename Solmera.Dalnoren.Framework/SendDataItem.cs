namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// A queued request with the response it receives.
    /// </summary>
    public class SendDataItem
    {
        public SendDataItem(SendDataRequest request)
        {
            this.Request = request;
        }

        public SendDataRequest Request { get; }

        /// <summary>
        /// Settable, and null until a response for the request is assigned.
        /// </summary>
        public SendDataResponse Response { get; set; }
    }
}
