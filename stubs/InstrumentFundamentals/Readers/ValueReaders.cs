// Stand-in of the host framework: VARIANT, range and picture records of a legacy stream (encoding: BaseTypeReader.cs).
using System;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices.ComTypes;
using torneTec.Common.Automation.Enums;

namespace torneTec.Visualization.Instruments.MFCDeserialization
{
    public class VariantReader
    {
        public VariantReader(IStream s, uint archiveVersion)
        {
            short vt = BaseTypeReader.ReadInt16(s);
            switch (vt)
            {
                case 0:
                    Value = null;
                    break;
                case 2:
                    Value = BaseTypeReader.ReadInt16(s);
                    break;
                case 3:
                    Value = BaseTypeReader.ReadInt32(s);
                    break;
                case 4:
                    Value = BaseTypeReader.ReadSingle(s);
                    break;
                case 5:
                    Value = BaseTypeReader.ReadDouble(s);
                    break;
                case 8:
                    Value = BaseTypeReader.ReadString(s);
                    break;
                case 11:
                    Value = BaseTypeReader.ReadInt16(s) != 0;
                    break;
                default:
                    throw new InvalidDataException("Unsupported VARIANT type " + vt + " in the legacy stream.");
            }
        }

        public object Value { get; internal set; }
    }

    public class RangeReader
    {
        public RangeReader(IStream s, uint archiveVersion)
        {
            Min = new VariantReader(s, archiveVersion);
            Max = new VariantReader(s, archiveVersion);
            MinInclude = BaseTypeReader.ReadBool(s);
            MaxInclude = BaseTypeReader.ReadBool(s);
            // Range bounds are numbers: hand them out as boxed doubles whatever VARIANT type held them.
            Min.Value = ToDouble(Min.Value);
            Max.Value = ToDouble(Max.Value);
        }

        public VariantReader Min { get; }
        public VariantReader Max { get; }
        public bool MinInclude { get; }
        public bool MaxInclude { get; }

        private static double ToDouble(object value)
        {
            try
            {
                return value == null ? 0.0 : Convert.ToDouble(value, CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
                throw new InvalidDataException("A range bound in the legacy stream is not a number.");
            }
        }
    }

    public class PictureReader
    {
        public bool Visible { get; private set; }
        public string Path { get; private set; }
        public PictureStyleConstants Style { get; private set; }

        public void DoPropExchange(IStream s, uint archiveVersion)
        {
            Visible = BaseTypeReader.ReadBool(s);
            Path = BaseTypeReader.ReadString(s);
            int style = BaseTypeReader.ReadInt32(s);
            if (!Enum.IsDefined(typeof(PictureStyleConstants), style))
            {
                throw new InvalidDataException("Invalid picture style " + style + " in the legacy stream.");
            }
            Style = (PictureStyleConstants)style;
        }
    }
}
