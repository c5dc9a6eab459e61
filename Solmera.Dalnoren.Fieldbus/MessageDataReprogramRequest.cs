using System;
using System.Collections.Generic;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.Fieldbus
{
    public class MessageDataReprogramRequest : IMessageDataRequest
    {
        private const uint DefaultMessageDataLength = 118;

        public MessageDataReprogramRequest(ushort sessionId, byte requestNumber, ReprogramSubfunctionCode subfunctionCode)
        {
            SessionId = sessionId;
            RequestNumber = requestNumber;
            ReprogramSubfunctionCode = subfunctionCode;
        }

        public MessageDataReprogramRequest(ushort sessionId, byte requestNumber, ReprogramSubfunctionCode subfunctionCode, byte[] data)
            : this(sessionId, requestNumber, subfunctionCode)
        {
            // A data-carrying request never holds null data.
            Data = data ?? throw new ArgumentNullException("data");
        }

        /// <summary>
        /// Gets equipment session Id.
        /// </summary>
        public ushort SessionId { get; }

        /// <summary>
        /// Gets command sequent number starting from wraparound.
        /// </summary>
        public byte RequestNumber { get; }

        /// <summary>
        /// Gets Subfunction code for the request.
        /// </summary>
        public ReprogramSubfunctionCode ReprogramSubfunctionCode { get; }

        /// <summary>
        /// Gets data to send depending on subfunction code.
        /// </summary>
        public byte[] Data { get; }

        /// <summary>
        /// Converts current entity to raw bytes representation.
        /// </summary>
        /// <returns>Array of bytes.</returns>
        public byte[] ToCommandDataBytes()
        {
            // Index 4 is a length placeholder filled in below. Index 5 holds the subfunction code.
            var data = new List<byte> { (byte)(SessionId / 256), (byte)(SessionId % 256), RequestNumber,
                                        (byte)RegisterCommandType.Reprogramming, (byte)0, (byte)ReprogramSubfunctionCode };

            // Data passed with any other subfunction code is not sent.
            if (ReprogramSubfunctionCode == ReprogramSubfunctionCode.PacketWrite)
            {
                data.AddRange(Data);
            }

            // Byte 4 holds how many bytes follow it: the subfunction byte plus any data. With 10
            // data bytes, 16 - 5 = 11. Values above 255 wrap.
            data[4] = (byte)(data.Count - 5);

            // Pads to the same fixed block length as the register commands.
            while (data.Count < DefaultMessageDataLength)
            {
                data.Add(0);
            }

            return data.ToArray();
        }
    }
}
