using System;
using System.Buffers.Binary;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace RalriNia.Controller.Utilities.Prefetch
{
    /// <summary>
    /// Reads the last run time from a Windows prefetch (.pf) file.
    /// </summary>
    public class PrefetchParser
    {
        /// <summary>
        /// COMPRESSION_FORMAT_XPRESS_HUFF, the format of the "MAM" files of Windows 10 and 11.
        /// </summary>
        private const ushort CompressionFormatXpressHuff = 4;

        [DllImport("ntdll.dll")]
        private static extern uint RtlGetCompressionWorkSpaceSize(ushort compressionFormatAndEngine,
            out uint compressBufferWorkSpaceSize, out uint compressFragmentWorkSpaceSize);

        [DllImport("ntdll.dll")]
        private static extern uint RtlDecompressBufferEx(ushort compressionFormat, byte[] uncompressedBuffer,
            int uncompressedBufferSize, byte[] compressedBuffer, int compressedBufferSize,
            out int finalUncompressedSize, byte[] workSpace);

        /// <summary>
        /// The last run time (local time) of a prefetch file of a version listed in
        /// <see cref="Version"/>, or null when none can be read: not a prefetch file, an unknown
        /// version, too short, unreadable, or compressed where Windows cannot decompress it.
        /// </summary>
        public DateTime? Open(string pfFilePath)
        {
            try
            {
                byte[] data = File.ReadAllBytes(pfFilePath);
                if (data.Length >= 8 && Encoding.ASCII.GetString(data, 0, 3) == "MAM")
                    data = Decompress(data);

                if (data.Length < 8 || Encoding.ASCII.GetString(data, 4, 4) != "SCCA")
                    return null;

                // The offset of the (latest) last run time in the file information that follows
                // the 84-byte header.
                int offset;
                switch ((Version)BinaryPrimitives.ReadInt32LittleEndian(data))
                {
                    case Version.WinXpOrWin2K3:
                        offset = 0x78;
                        break;
                    case Version.VistaOrWin7:
                    case Version.Win8xOrWin2012x:
                    case Version.Win10OrWin11:
                        offset = 0x80;
                        break;
                    default:
                        return null;
                }

                if (data.Length < offset + 8)
                    return null;
                long fileTime = BinaryPrimitives.ReadInt64LittleEndian(data.AsSpan(offset));
                return fileTime == 0 ? null : DateTime.FromFileTime(fileTime);
            }
            catch (Exception)
            {
                // Unreadable file, an out-of-range time, or no ntdll (not Windows).
                return null;
            }
        }

        /// <summary>
        /// Decompresses a file that starts with "MAM", a format byte and the uncompressed size;
        /// gives an empty array when Windows refuses the data.
        /// </summary>
        private static byte[] Decompress(byte[] data)
        {
            int size = BinaryPrimitives.ReadInt32LittleEndian(data.AsSpan(4));
            if (RtlGetCompressionWorkSpaceSize(CompressionFormatXpressHuff, out _, out uint workSpaceSize) != 0)
                return Array.Empty<byte>();

            byte[] compressed = data[8..];
            byte[] uncompressed = new byte[size];
            uint status = RtlDecompressBufferEx(CompressionFormatXpressHuff, uncompressed, size,
                compressed, compressed.Length, out int finalSize, new byte[workSpaceSize]);
            return status == 0 ? uncompressed[..finalSize] : Array.Empty<byte>();
        }
    }
}
