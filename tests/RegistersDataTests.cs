/*
 * Packs values into 16-bit registers (RegistersData16) and into 32-bit registers behind an offset
 * and count header (RegistersData32). It reads them back from the produced bytes at register
 * indices and checks the byte layout. It also checks how McuTimestampConverterTool maps a device
 * counter to local time once an origin is set.
 */
using System;
using System.Linq;
using Solmera.Dalnoren.Framework;
using Xunit;

namespace Solmera.Dalnoren.Tests
{
    // Register packing (RegistersData16/32 with their ASCII codecs) and MCU time stamps.
    public class RegistersDataTests
    {
        private static readonly DateTime Day = new DateTime(2024, 5, 17);

        [Fact]
        public void Registers16ValuesAreReadBack()
        {
            var registers = new RegistersData16();
            registers.PutUInt32(0x11223344);
            registers.PutFloat(-2.5f);
            registers.PutAscii("AB12", 4);
            registers.PutReverseAscii("XY", 2);
            registers.PutPackedAscii("ABCDEFGH", 6);
            registers.PutDate(Day);
            registers.PutUInt16(0xBEEF);
            var read = new RegistersData16(registers.Data);
            // Register trace: the uint and the float take two registers each (0-3), four ASCII
            // characters take two (4-5) and the reversed pair one (6). The packed string takes
            // four after padding (7-10), the date two (11-12) and the ushort one (13), 14 in all.
            Assert.Equal(14, read.RegistersCount);
            Assert.Equal(0x11223344u, read.GetUInt32(0));
            Assert.Equal(-2.5f, read.GetFloat(2));
            Assert.Equal("AB12", read.GetAscii(4, 4));
            Assert.Equal("XY", read.GetReverseAscii(6, 2));
            Assert.Equal("ABCDEFGH", read.GetPackedAscii(7, 6));
            Assert.Equal(Day, read.GetDate(11));
            Assert.Equal(0xBEEF, read.GetUInt16(13));
            // uint: low word first, each word big-endian; ascii: characters swapped within each register
            Assert.Equal(new byte[] { 0x33, 0x44, 0x11, 0x22 }, registers.Data.Take(4));
            // The normal ASCII is swapped within each register and the reverse ASCII is not, so
            // "XY" lands as X then Y.
            Assert.Equal(new[] { 'B', 'A', '2', '1', 'X', 'Y' }, registers.Data.Skip(8).Take(6).Select(b => (char)b));
            // packed bytes 04 20 C4 14 61 C8, swapped in pairs and padded to 8 bytes
            Assert.Equal(new byte[] { 0x20, 0x04, 0x14, 0xC4, 0xC8, 0x61, 0, 0 }, registers.Data.Skip(14).Take(8));
        }

        [Fact]
        public void Registers16RefuseBadStringsAndData()
        {
            var registers = new RegistersData16();
            // A length of 3, and a string longer than the given length, are refused with false and
            // leave no registers behind.
            Assert.False(registers.PutAscii("ABC", 3));
            Assert.False(registers.PutAscii("ABCDE", 4));
            Assert.False(registers.PutReverseAscii("ABCDE", 4));
            Assert.Equal(0, registers.RegistersCount);
            Assert.Throws<IndexOutOfRangeException>(() => registers.GetUInt16(0));
            // Three bytes, not a whole number of 2-byte registers, are refused by the constructor.
            Assert.Throws<ArgumentException>(() => new RegistersData16(new byte[3]));
        }

        [Fact]
        public void Registers32ValuesAreReadBack()
        {
            var registers = new RegistersData32(0x0102);
            registers.PutUInt32(0x11223344);
            registers.PutFloat(3.25f);
            registers.PutUInt16(0x1234);
            registers.PutAscii("HELLO", 6);
            registers.PutReverseAscii("AB", 4);
            registers.PutPackedAscii("ABCD", 4);
            registers.PutPackedAscii("TANK0001", 8);
            registers.PutDate(Day);
            var read = new RegistersData32(registers.GetDataBytes());
            Assert.Equal(0x0102, read.Offset);
            // The uint, float, ushort, reversed pair, packed "ABCD" and date take one register
            // each, while "HELLO" (3-4) and "TANK0001" (7-8) take two each, 10 in all.
            Assert.Equal(10, read.Count);
            Assert.Equal(0x11223344u, read.GetUInt32(0));
            Assert.Equal(3.25f, read.GetFloat(1));
            Assert.Equal(0x1234, read.GetUInt16(2));
            Assert.Equal("HELLO", read.GetAscii(3, 6));
            Assert.Equal("AB", read.GetReverseAscii(5, 4));
            Assert.Equal("ABCD", read.GetPackedAscii(6, 4));
            Assert.Equal("TANK0001", read.GetPackedAscii(7, 8));
            Assert.Equal(Day, read.GetDate(9));
            // header (offset, count) and a big-endian register; packed "ABCD" is 04 20 C4, padded and reversed
            Assert.Equal(new byte[] { 0x01, 0x02, 0x00, 0x0A, 0x11, 0x22, 0x33, 0x44 }, registers.GetDataBytes().Take(8));
            Assert.Equal(new byte[] { 0x00, 0xC4, 0x20, 0x04 }, registers.GetBytesRegister(6));
        }

        [Fact]
        public void McuTimeAndRealTimeRoundTripAfterOrigin()
        {
            var tool = new McuTimestampConverterTool();
            var readAt = new DateTime(2024, 5, 17, 12, 0, 0);
            // Before SetOrigin there is no mapping: a counter gives DateTime.MaxValue and a time
            // gives 0.
            Assert.Equal(DateTime.MaxValue, tool.GetRealTime(5));
            Assert.Equal(0u, tool.GetMcuTime(readAt));
            tool.SetOrigin(1000, readAt, 200);
            // Five counts past the origin of 1000 map to one second after the read time, which is
            // 200 ms per count with these arguments, and the reverse mapping gives 1005 back.
            Assert.Equal(readAt.AddSeconds(1), tool.GetRealTime(1005));
            Assert.Equal(1005u, tool.GetMcuTime(readAt.AddSeconds(1)));
            // 300 seconds back is 1500 counts before 1000, below zero, and the counter is clamped
            // at 0.
            Assert.Equal(0u, tool.GetMcuTime(readAt.AddSeconds(-300)));
        }
    }
}
