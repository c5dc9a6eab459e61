/*
 * Reassembles HART frames from a byte stream with a state machine whose state, byte count and
 * partial frame persist across ParseNextBytes calls, so a frame may arrive split over any number
 * of chunks. Bytes outside a frame are skipped until a 0xFF preamble byte appears, and each state
 * then consumes one byte and moves on. A frame rejected for its delimiter, response length or
 * checksum is discarded through Reset, which raises CommandReset; a valid one raises
 * CommandComplete. Both events fire synchronously inside ParseNextBytes.
 */
using System;

namespace Solmera.Dalnoren.Communication.Hart
{
    internal class HartCommandParser
    {
        private ReceiveState currentReceiveState;

        /// <summary>
        /// Counts bytes within the current state: preamble bytes, then address bytes, then data
        /// bytes, and is cleared at each state change.
        /// </summary>
        private int currentIndex;

        private HartCommandFrame currentCommand;

        /// <summary>
        /// Receives a copy of the finished frame, so the parser's later work on a new frame does
        /// not reach the handler's instance.
        /// </summary>
        public event Action<HartCommandFrame> CommandComplete;

        /// <summary>
        /// Raised on every Reset, whether called from outside or after a rejected frame.
        /// </summary>
        public event Action CommandReset;

        public void ParseNextBytes(byte[] data)
        {
            for (int i = 0; i < data.Length; i++)
            {
                ParseByte(data[i]);
            }
        }

        public void Reset()
        {
            currentCommand = new HartCommandFrame();
            currentIndex = 0;
            currentReceiveState = ReceiveState.NotInCommand;
            CommandReset?.Invoke();
        }

        private void ParseByte(byte data)
        {
            switch (currentReceiveState)
            {
                case ReceiveState.NotInCommand:
                    // Anything but 0xFF between frames is dropped, and the frame's timestamp is
                    // the arrival time of its first preamble byte.
                    if (data == 0xFF)
                    {
                        timestamp = DateTime.Now;
                        currentReceiveState = ReceiveState.Preamble;
                        ParsePreamble(data);
                    }

                    break;
                case ReceiveState.Preamble:
                    ParsePreamble(data);
                    break;
                case ReceiveState.StartDelimiter:
                    ParseStartDelimiter(data);
                    break;
                case ReceiveState.Address:
                    ParseAddress(data);
                    break;
                case ReceiveState.Command:
                    ParseCommand(data);
                    break;
                case ReceiveState.DataLength:
                    ParseDataLength(data);
                    break;
                case ReceiveState.Data:
                    ParseData(data);
                    break;
                case ReceiveState.Checksum:
                    ParseChecksum(data);
                    break;
            }
        }

        private void ParsePreamble(byte data)
        {
            currentIndex++;
            // The first byte other than 0xFF closes the preamble and starts a fresh frame, and
            // that same byte is then handled as the start delimiter.
            if (data != 0xFF)
            {
                currentCommand = new HartCommandFrame();
                currentCommand.Timestamp = timestamp;
                currentReceiveState = ReceiveState.StartDelimiter;
                currentCommand.PreambleLength = currentIndex;
                currentIndex = 0;
                if (currentCommand.PreambleLength < 2)
                {
                    Reset();
                    return;
                }

                // Call next parse level, so that we don't need to wait for next sbyte to arrive
                ParseByte(data);
            }
        }

        private void ParseStartDelimiter(byte data)
        {
            currentCommand.StartDelimiter = new HartStartDelimiter(data);
            // An address type of Uniquie selects the five-byte long address and any other the
            // one-byte short address; ParseAddress counts against that length.
            if (currentCommand.StartDelimiter.AddressType == AddressType.Uniquie)
            {
                currentCommand.Address = HartLongAddress.Empty;
            }
            else
            {
                currentCommand.Address = HartShortAddress.Empty;
            }

            // Only Ack, Back and Stx frames with no expansion bytes on the asynchronous physical
            // layer are accepted; any other is dropped and the parser waits for a new preamble.
            if ((currentCommand.StartDelimiter.FrameType == FrameType.Ack ||
                currentCommand.StartDelimiter.FrameType == FrameType.Back ||
                currentCommand.StartDelimiter.FrameType == FrameType.Stx) &&
                currentCommand.StartDelimiter.ExpansionBytes == 0 &&
                currentCommand.StartDelimiter.PhisicalLayerType == PhysicalLayerType.Asynch)
            {
                currentReceiveState = ReceiveState.Address;
                currentIndex = 0;
            }
            else
            {
                Reset();
            }
        }

        private void ParseAddress(byte data)
        {
            currentCommand.Address.SetNextByte(data);
            currentIndex++;
            if (currentCommand.Address.ToByteArray().Length == currentIndex)
            {
                currentReceiveState = ReceiveState.Command;
                currentIndex = 0;
            }
        }

        private void ParseCommand(byte data)
        {
            currentCommand.CommandNumber = data;
            currentReceiveState = ReceiveState.DataLength;
            currentIndex = 0;
        }

        private void ParseDataLength(byte data)
        {
            // Responses must hold at least the two status bytes that ToHartCommand expects at the
            // front, so an Ack or Back with length 0 or 1 is discarded.
            if ((currentCommand.StartDelimiter.FrameType == FrameType.Ack ||
                currentCommand.StartDelimiter.FrameType == FrameType.Back) && data < 2)
            {
                Reset();
                return;
            }

            // With length zero there are no data bytes, so the next byte is already the checksum.
            if (data == 0)
            {
                currentCommand.Data = new byte[0];
                currentReceiveState = ReceiveState.Checksum;
            }
            else
            {
                currentCommand.Data = new byte[data];
                currentReceiveState = ReceiveState.Data;
            }

            currentIndex = 0;
        }

        private void ParseData(byte data)
        {
            currentCommand.Data[currentIndex] = data;
            currentIndex++;
            if (currentIndex == currentCommand.Data.Length)
            {
                currentReceiveState = ReceiveState.Checksum;
            }
        }

        private void ParseChecksum(byte data)
        {
            // The state returns to NotInCommand before the check, so whichever way it goes the
            // next 0xFF starts a new frame.
            currentIndex = 0;
            currentReceiveState = ReceiveState.NotInCommand;
            if (currentCommand.IsChecksumCorrect(data))
            {
                currentCommand.Status = HartStatus.Success;
                OnCommandComplete();
                currentReceiveState = ReceiveState.NotInCommand;
            }
            else
            {
                // A mismatch discards the frame through Reset.
                Reset();
            }
        }

        private void OnCommandComplete()
        {
            CommandComplete?.Invoke(new HartCommandFrame(currentCommand));
        }

        private enum ReceiveState
        {
            NotInCommand,
            Preamble,
            StartDelimiter,
            Address,
            Command,
            DataLength,
            Data,
            Checksum
        }

        private DateTime timestamp = DateTime.Now;
    }
}
