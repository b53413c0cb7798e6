// Stands for LZF.NET's CLZF (not served): unpacks an Outlook compressed RTF body, the published
// compressed RTF format (a 16-byte header, then LZ77 runs over a 4096-byte dictionary).
using System.IO;
using System.Text;

namespace LZF.NET
{
    public class CLZF
    {
        private const uint COMPRESSED = 0x75465A4C;   // "LZFu"
        private const uint UNCOMPRESSED = 0x414C454D; // "MELA"

        // The dictionary starts filled with this text; writing goes on right after it.
        private static readonly byte[] PREBUF = Encoding.ASCII.GetBytes(
            "{\\rtf1\\ansi\\mac\\deff0\\deftab720{\\fonttbl;}{\\f0\\fnil \\froman \\fswiss \\fmodern \\fscript " +
            "\\fdecor MS Sans SerifSymbolArialTimes New RomanCourier{\\colortbl\\red0\\green0\\blue0\r\n\\par " +
            "\\pard\\plain\\f0\\fs20\\b\\i\\u\\tab\\tx");

        public static byte[] decompressRTF(byte[] src)
        {
            BinaryReader header = new BinaryReader(new MemoryStream(src));
            uint compSize = header.ReadUInt32();
            uint rawSize = header.ReadUInt32();
            uint compType = header.ReadUInt32();
            header.ReadUInt32(); // CRC

            // compSize counts the bytes after its own field.
            int end = (int)System.Math.Min(src.Length, compSize + 4);
            if (compType == UNCOMPRESSED)
            {
                byte[] raw = new byte[System.Math.Min(rawSize, (uint)(end - 16))];
                System.Array.Copy(src, 16, raw, 0, raw.Length);
                return raw;
            }
            if (compType != COMPRESSED)
                throw new InvalidDataException("Unknown compressed RTF type 0x" + compType.ToString("X8"));

            byte[] dict = new byte[4096];
            System.Array.Copy(PREBUF, dict, PREBUF.Length);
            int write = PREBUF.Length;
            MemoryStream output = new MemoryStream((int)rawSize);
            int pos = 16;
            while (pos < end)
            {
                int control = src[pos++];
                for (int bit = 0; bit < 8 && pos < end; bit++)
                {
                    if ((control & (1 << bit)) == 0)
                    {
                        output.WriteByte(src[pos]);
                        dict[write] = src[pos++];
                        write = (write + 1) % 4096;
                        continue;
                    }
                    if (pos + 1 >= end)
                        return output.ToArray();
                    // A reference: 12 bits of dictionary offset, 4 bits of length less 2, big-endian.
                    int reference = (src[pos] << 8) | src[pos + 1];
                    pos += 2;
                    int offset = reference >> 4;
                    int length = (reference & 0xF) + 2;
                    // A reference to the write position itself ends the data.
                    if (offset == write)
                        return output.ToArray();
                    for (int i = 0; i < length; i++)
                    {
                        byte b = dict[(offset + i) % 4096];
                        output.WriteByte(b);
                        dict[write] = b;
                        write = (write + 1) % 4096;
                    }
                }
            }
            return output.ToArray();
        }
    }
}
