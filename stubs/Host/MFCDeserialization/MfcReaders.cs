// Stand-in for the host framework: readers of the old (MFC) matrix array format.
//
// The stream format is the stand-in's own plain layout. Every number is a little-endian Int32,
// read in the order the instrument's code asks for it:
//
//   COleControlReader (header of the control):
//     ArchiveVersion
//   DeserializedMatrixArray (its own code): a version word; only if it equals MakeLong(0, 1) do
//   these two blocks follow:
//     ArrayCtrlReader:            byteCount, then byteCount bytes of array-control settings
//                                 (skipped; the instrument uses nothing of them)
//     IDSColumnChangeImplReader:  count, then count column-change entries (Int32 each)
//   The host's part (LayoutWindow.ImportOldFormat): the count of sub-instruments, then per
//   sub-instrument its GUID (16 bytes, Guid.ToByteArray), left, top, width, height, the name's
//   length in chars and the name (UTF-16), followed by the sub-instrument block below.
//   One sub-instrument, read by NumericInput2CtrlReader, MultiStateLEDCtrlReader,
//   Display2CtrlReader, BarCtrlReader or BitfieldEditorCtrlReader (the host's part has already read
//   the sub-instrument's GUID, position and name, which it passes to LoadRow):
//     hasBase                     0: no base block follows and SubInstrBase is null; 1: it follows
//     base block:
//       Configuration:            highlighted (0/1), highlighted background colour (ARGB),
//                                 highlighted foreground colour (ARGB)
//       ColumnsImpl:              relative widths in percent of the icon area, the variable name,
//                                 the component (value) and the description area
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace torneTec.Visualization.Instruments.MFCDeserialization
{
    public enum SubInstrumentType
    {
        Unknown,
        NumericInput,
        MultiStateLED,
        Display,
        BitfieldEditor,
        Bar,
    }

    public static class BaseTypeReader
    {
        public static int ReadInt32(IStream stream)
        {
            var buffer = ReadBytes(stream, 4);
            return buffer[0] | (buffer[1] << 8) | (buffer[2] << 16) | (buffer[3] << 24);
        }

        public static int MakeLong(short low, short high)
        {
            return (ushort)low | ((ushort)high << 16);
        }

        internal static byte[] ReadBytes(IStream stream, int count)
        {
            var buffer = new byte[count];
            IntPtr readCount = Marshal.AllocHGlobal(sizeof(int));
            try
            {
                Marshal.WriteInt32(readCount, 0);
                stream.Read(buffer, count, readCount);
                if (Marshal.ReadInt32(readCount) != count)
                {
                    throw new EndOfStreamException("The old-format stream ended early.");
                }
            }
            finally
            {
                Marshal.FreeHGlobal(readCount);
            }

            return buffer;
        }
    }

    public abstract class COleControlReader
    {
        protected COleControlReader(IStream stream)
        {
            ArchiveVersion = BaseTypeReader.ReadInt32(stream);
        }

        public int ArchiveVersion { get; }
    }

    public class ArrayCtrlReader
    {
        public ArrayCtrlReader(IStream stream, int archiveVersion)
        {
            ArchiveVersion = archiveVersion;
            int byteCount = BaseTypeReader.ReadInt32(stream);
            if (byteCount < 0)
            {
                throw new InvalidDataException("Negative length of the array control block.");
            }

            if (byteCount > 0)
            {
                BaseTypeReader.ReadBytes(stream, byteCount);
            }
        }

        public int ArchiveVersion { get; }
    }

    public class IDSColumnChangeImplReader
    {
        public IDSColumnChangeImplReader(IStream stream)
        {
            int count = BaseTypeReader.ReadInt32(stream);
            if (count < 0)
            {
                throw new InvalidDataException("Negative count of column changes.");
            }

            for (int i = 0; i < count; i++)
            {
                ColumnChanges.Add(BaseTypeReader.ReadInt32(stream));
            }
        }

        public List<int> ColumnChanges { get; } = new List<int>();
    }

    public class SubInstrComponentReader
    {
        public SubInstrComponentReader(IStream stream)
        {
            RelativeWidth = BaseTypeReader.ReadInt32(stream);
        }

        /// <summary>Width in percent of the sub-instrument's width.</summary>
        public int RelativeWidth { get; }
    }

    public class SubInstrConfigurationReader
    {
        public SubInstrConfigurationReader(IStream stream)
        {
            Highlighted = BaseTypeReader.ReadInt32(stream) != 0;
            HighlightedBackgroundColor = Color.FromArgb(BaseTypeReader.ReadInt32(stream));
            HighlightedForegroundColor = Color.FromArgb(BaseTypeReader.ReadInt32(stream));
        }

        public bool Highlighted { get; }

        public Color HighlightedBackgroundColor { get; }

        public Color HighlightedForegroundColor { get; }
    }

    public class SubInstrColumnsImplReader
    {
        public SubInstrColumnsImplReader(IStream stream)
        {
            SubInstrIconArea = new SubInstrComponentReader(stream);
            SubInstrVarName = new SubInstrComponentReader(stream);
            SubInstrComponent = new SubInstrComponentReader(stream);
            SubInstrDesrArea = new SubInstrComponentReader(stream);
        }

        public SubInstrComponentReader SubInstrIconArea { get; }

        public SubInstrComponentReader SubInstrVarName { get; }

        public SubInstrComponentReader SubInstrComponent { get; }

        public SubInstrComponentReader SubInstrDesrArea { get; }
    }

    public class SubInstrBaseReader
    {
        public SubInstrBaseReader(IStream stream)
        {
            Configuration = new SubInstrConfigurationReader(stream);
            ColumnsImpl = new SubInstrColumnsImplReader(stream);
        }

        public SubInstrConfigurationReader Configuration { get; }

        public SubInstrColumnsImplReader ColumnsImpl { get; }
    }

    /// <summary>Common part of the sub-instrument readers: the optional base block.</summary>
    public abstract class SubInstrCtrlReader
    {
        protected SubInstrCtrlReader(IStream stream)
        {
            if (BaseTypeReader.ReadInt32(stream) != 0)
            {
                SubInstrBase = new SubInstrBaseReader(stream);
            }
        }

        public SubInstrBaseReader SubInstrBase { get; }
    }

    public class NumericInput2CtrlReader : SubInstrCtrlReader
    {
        public NumericInput2CtrlReader(IStream stream) : base(stream)
        {
        }
    }

    public class MultiStateLEDCtrlReader : SubInstrCtrlReader
    {
        public MultiStateLEDCtrlReader(IStream stream) : base(stream)
        {
        }
    }

    public class Display2CtrlReader : SubInstrCtrlReader
    {
        public Display2CtrlReader(IStream stream) : base(stream)
        {
        }
    }

    public class BarCtrlReader : SubInstrCtrlReader
    {
        public BarCtrlReader(IStream stream) : base(stream)
        {
        }
    }

    public class BitfieldEditorCtrlReader : SubInstrCtrlReader
    {
        public BitfieldEditorCtrlReader(IStream stream) : base(stream)
        {
        }
    }
}
