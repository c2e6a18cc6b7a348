// Stand-in of the host framework: primitive reads from a legacy (MFC archive) stream.
//
// Encoding of the legacy streams read by these readers: little-endian, no padding, no field tags.
//   Int32    4 bytes, two's complement.            Int16   2 bytes, two's complement.
//   UInt32   4 bytes (the archive version).        Bool    an Int32: 0 = false, any other value = true.
//   Single   4 bytes IEEE 754.                     Double  8 bytes IEEE 754.
//   Color    an Int32 COLORREF 0x00BBGGRR (low byte red); read as an opaque colour.
//   String   an Int32 count of UTF-16 code units (0 = empty; negative is invalid), then the UTF-16LE units.
//   Font     String face name, Single size in points, Int32 System.Drawing.FontStyle flags.
//   VARIANT  Int16 vt, then by vt: VT_EMPTY (0) nothing, VT_I2 (2) Int16, VT_I4 (3) Int32,
//            VT_R4 (4) Single, VT_R8 (5) Double, VT_BSTR (8) String, VT_BOOL (11) Int16 (0 = false);
//            any other vt is invalid.
//   Version  MakeLong(low, high) = high << 16 | low, e.g. MakeLong(0, 2) = 0x00020000.
// Records:
//   Windowless control: UInt32 archive version (read by the constructor); DoPropExchange then reads
//     the value block (one VARIANT), then whatever the subclass reads after base.DoPropExchange.
//     After the control follows one op-element record per subset collection reader, in list order
//     (SingleConnectionInstrument.LoadFromLegacy reads them).
//   Op element (OpEltReader): Int32 X, Y, Width, Height (thousandths of the instrument); a subclass
//     reads its own fields before or after these.
//   Range: VARIANT minimum, VARIANT maximum (numbers; read back as double), Bool minimum included,
//     Bool maximum included.
//   Picture: Bool visible, String path, Int32 PictureStyleConstants value.
// A stream that ends early throws EndOfStreamException; invalid content throws InvalidDataException.
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using torneTec.Common.Automation.Enums;

namespace torneTec.Visualization.Instruments.MFCDeserialization
{
    public static class BaseTypeReader
    {
        private const int MaxStringLength = 1 << 24;

        public static int ReadInt32(IStream s)
        {
            return BitConverter.ToInt32(ReadLittleEndian(s, 4), 0);
        }

        public static short ReadInt16(IStream s)
        {
            return BitConverter.ToInt16(ReadLittleEndian(s, 2), 0);
        }

        public static float ReadSingle(IStream s)
        {
            return BitConverter.ToSingle(ReadLittleEndian(s, 4), 0);
        }

        public static double ReadDouble(IStream s)
        {
            return BitConverter.ToDouble(ReadLittleEndian(s, 8), 0);
        }

        public static bool ReadBool(IStream s)
        {
            return ReadInt32(s) != 0;
        }

        public static Color ReadColor(IStream s)
        {
            int colorRef = ReadInt32(s);
            return Color.FromArgb(colorRef & 0xFF, (colorRef >> 8) & 0xFF, (colorRef >> 16) & 0xFF);
        }

        public static string ReadString(IStream s)
        {
            int length = ReadInt32(s);
            if (length < 0 || length > MaxStringLength)
            {
                throw new InvalidDataException("Invalid string length " + length + " in the legacy stream.");
            }
            return length == 0 ? "" : Encoding.Unicode.GetString(ReadBytes(s, length * 2));
        }

        public static Font ReadFont(IStream s)
        {
            string name = ReadString(s);
            float size = ReadSingle(s);
            FontStyle style = (FontStyle)ReadInt32(s);
            if (!(size > 0 && size < 10000))
            {
                throw new InvalidDataException("Invalid font size " + size + " in the legacy stream.");
            }
            return new Font(name, size, style);
        }

        public static int MakeLong(short low, short high)
        {
            return (high << 16) | (ushort)low;
        }

        public static AlignmentConstants GetAlignment(AlignmentHorizontalConstants horizontal, AlignmentVerticalConstants vertical)
        {
            int h = (int)horizontal;
            int v = (int)vertical;
            if (h < 0 || h > 2 || v < 0 || v > 2)
            {
                return AlignmentConstants.vicMiddleMiddle;
            }
            // AlignmentConstants runs left/middle/right, each top/middle/bottom.
            return (AlignmentConstants)(h * 3 + v);
        }

        internal static byte[] ReadBytes(IStream s, int count)
        {
            byte[] result = new byte[count];
            int done = 0;
            IntPtr readCount = Marshal.AllocHGlobal(sizeof(int));
            try
            {
                while (done < count)
                {
                    byte[] chunk = done == 0 ? result : new byte[count - done];
                    Marshal.WriteInt32(readCount, 0);
                    s.Read(chunk, count - done, readCount);
                    int read = Marshal.ReadInt32(readCount);
                    if (read <= 0)
                    {
                        throw new EndOfStreamException("The legacy stream ended before the record was complete.");
                    }
                    if (chunk != result)
                    {
                        Buffer.BlockCopy(chunk, 0, result, done, read);
                    }
                    done += read;
                }
            }
            finally
            {
                Marshal.FreeHGlobal(readCount);
            }
            return result;
        }

        private static byte[] ReadLittleEndian(IStream s, int count)
        {
            byte[] bytes = ReadBytes(s, count);
            if (!BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }
            return bytes;
        }
    }
}
