/*
 * Checks HART frames end to end: a HartCommand is turned into a frame and bytes, fed through
 * HartCommandParser, and the parsed command is compared with the one sent. Parse resets the
 * parser, collects each frame raised by CommandComplete and returns them. A test can pass its own
 * parser to watch other events such as CommandReset.
 */
using System.Collections.Generic;
using Solmera.Dalnoren.Communication.Hart;
using Xunit;

namespace Solmera.Dalnoren.Tests
{
    public class HartFrameTests
    {
        private static List<HartCommandFrame> Parse(byte[] bytes, HartCommandParser parser = null)
        {
            var frames = new List<HartCommandFrame>();
            parser = parser ?? new HartCommandParser();
            // Reset clears any partial frame before new bytes arrive. The handler is added on
            // every call, so a parser passed in more than once would report each frame several
            // times.
            parser.Reset();
            parser.CommandComplete += frames.Add;
            parser.ParseNextBytes(bytes);
            return frames;
        }

        [Fact]
        public void CommandWithLongAddressIsFramedAndParsedBack()
        {
            // Long address made from two ids and three bytes, with the primary master bit.
            var address = new HartLongAddress(0x26, 0x54, new byte[] { 0x01, 0x02, 0x03 }, MasterAddress.Primary);
            var command = new HartCommand(address, 3, new byte[] { 0x10, 0x20 });

            byte[] bytes = command.ToHartCommandFrame(5, new HartStartDelimiter(AddressType.Uniquie, FrameType.Stx)).ToByteArray();
            List<HartCommandFrame> frames = Parse(bytes);

            Assert.Single(frames);
            HartCommand parsed = frames[0].ToHartCommand();
            Assert.Equal(HartStatus.Success, parsed.Status);
            Assert.Equal(3, parsed.CommandNumber);
            Assert.Equal(new byte[] { 0x10, 0x20 }, parsed.Data);
            Assert.True(address.IsTheSame(parsed.Address));
            // The master bit survives the round trip as well.
            Assert.Equal(MasterAddress.Primary, parsed.Address.MasterAddress);
        }

        [Fact]
        public void CommandWithShortAddressAndExpandedNumberIsParsedBack()
        {
            // 1202 does not fit in one command byte, so it goes out as an expanded command and
            // must parse back as 1202.
            var command = new HartCommand(new HartShortAddress(5), 1202, new byte[] { 0xAA });

            byte[] bytes = command.ToHartCommandFrame(5, new HartStartDelimiter(AddressType.Polling, FrameType.Stx)).ToByteArray();
            HartCommand parsed = Parse(bytes)[0].ToHartCommand();

            Assert.Equal(1, parsed.Address.ToByteArray().Length);
            // A polling address is one byte, and its low six bits hold the device address, 5 here.
            Assert.Equal(5, parsed.Address[0] & 0x3F);
            Assert.Equal(1202, parsed.CommandNumber);
            Assert.Equal(new byte[] { 0xAA }, parsed.Data);
        }

        [Fact]
        public void ExpandedRequestShorterThanItsCommandNumberIsKeptAsCommand31()
        {
            // Command 31 with one data byte is too short to hold a two-byte expanded number, so
            // the parser keeps it as command 31 with its data.
            var command = new HartCommand(new HartShortAddress(1), 31, new byte[] { 0x04 });
            byte[] bytes = command.ToHartCommandFrame(5, new HartStartDelimiter(AddressType.Polling, FrameType.Stx)).ToByteArray();

            HartCommand parsed = Parse(bytes)[0].ToHartCommand();

            Assert.Equal(31, parsed.CommandNumber);
            Assert.Equal(new byte[] { 0x04 }, parsed.Data);
        }

        [Fact]
        public void FrameWithWrongChecksumIsRefused()
        {
            var command = new HartCommand(new HartShortAddress(1), 0, new byte[0]);
            byte[] bytes = command.ToHartCommandFrame(5, new HartStartDelimiter(AddressType.Polling, FrameType.Stx)).ToByteArray();
            // Flips the low bit of the last byte, the checksum, so the frame no longer checks.
            bytes[bytes.Length - 1] ^= 0x01;

            var parser = new HartCommandParser();
            bool reset = false;
            parser.CommandReset += () => reset = true;

            Assert.Empty(Parse(bytes, parser));
            // A bad frame gives no CommandComplete but raises CommandReset.
            Assert.True(reset);
        }

        [Fact]
        public void ShortAddressAboveSixtyThreeIsRefused()
        {
            // Short addresses run from 0 to 63, the range of the six low bits.
            Assert.Throws<System.ArgumentException>(() => new HartShortAddress(64));
        }
    }
}
