using System;
using System.Buffers.Binary;
using System.IO;
using System.Text;
using RalriNia.Controller.Utilities.Prefetch;
using Xunit;

namespace RalriNia.Tests
{
    public class PrefetchParserTests
    {
        /// <summary>
        /// A file of the given length: the first uint32, then four bytes, the rest all 1 (so a
        /// time read anywhere past them is a valid one).
        /// </summary>
        private static DateTime? Open(int first, string second, int length, Action<byte[]> edit = null)
        {
            var data = new byte[length];
            Array.Fill(data, (byte)1);
            BinaryPrimitives.WriteInt32LittleEndian(data, first);
            Encoding.Latin1.GetBytes(second, 0, 4, data, 4);
            edit?.Invoke(data);
            using var temp = new TempFolder();
            string path = temp.CreateFile("APP.EXE-12345678.pf");
            File.WriteAllBytes(path, data);
            return new PrefetchParser().Open(path);
        }

        [Theory]
        [InlineData(17, 0x78)]
        [InlineData(23, 0x80)]
        [InlineData(26, 0x80)]
        [InlineData(30, 0x80)]
        public void ReadsTheLastRunTimeAtTheOffsetOfItsVersion(int version, int offset)
        {
            var lastRun = new DateTime(2024, 5, 6, 7, 8, 9, DateTimeKind.Local);

            var time = Open(version, "SCCA", 0xA0, data => BinaryPrimitives.WriteInt64LittleEndian(data.AsSpan(offset), lastRun.ToFileTime()));

            Assert.Equal(lastRun, time);
            Assert.Equal(DateTimeKind.Local, time.Value.Kind);
        }

        [Theory]
        [InlineData(30, "SCCB", 0xA0)]
        [InlineData(31, "SCCA", 0xA0)]
        [InlineData(17, "SCCA", 0x7F)]
        [InlineData(30, "SCCA", 0x87)]
        // "MAM\x04" and the uncompressed size: ntdll's decompression exists on Windows only.
        [InlineData(0x044D414D, "\u00A0\0\0\0", 0xA0)]
        public void GivesNullWhenNoTimeCanBeRead(int first, string second, int length)
        {
            Assert.Null(Open(first, second, length));
        }
    }
}
