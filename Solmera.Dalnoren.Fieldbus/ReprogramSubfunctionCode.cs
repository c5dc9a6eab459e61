namespace Solmera.Dalnoren.Fieldbus
{
    /// <summary>
    /// The subfunction of a reprogram message (register command 0x0D, <see cref="RegisterCommandType.Reprogram"/>):
    /// the byte after the data length in <see cref="MessageDataReprogramRequest.ToCommandDataBytes"/>.
    /// The upgrade stops the device, writes the software packets, then starts the device.
    /// </summary>
    /// <remarks>The byte values are not known from the code here; they follow the order of the upgrade.</remarks>
    public enum ReprogramSubfunctionCode : byte
    {
        /// <summary>Stops the device application so that new software can be written.</summary>
        RequestDeviceStop = 0x01,

        /// <summary>Writes one packet of the software; the only subfunction that carries data.</summary>
        PacketWrite = 0x02,

        /// <summary>Same as <see cref="PacketWrite"/>: the upgrade sends the software packets under this name.</summary>
        RequestDataTransfer = PacketWrite,

        /// <summary>Starts the device application (the new software).</summary>
        RequestDeviceStart = 0x03,
    }
}
