/*
 * Holds the import/export hookup and the stream readers for the message data of the multi-state
 * display. MultiStateImportExportProvider forwards file import and export to its owning
 * MultiStateIntervals and serializes only that owner reference. The readers pull fields from a COM
 * IStream in a fixed order. The archive version decides which optional fields exist and whether
 * some integers are 16 or 32 bits wide, so every read must stay in step with the stream layout.
 * MessageMapReader supplies MessageDataReader as its interval reader and can later push one text
 * color onto all intervals, because the interval data read here holds no color.
 * IPropertyGridIntervalCustom describes how one interval row appears in the property grid.
 */
using System;
using System.Drawing;
using torneTec.Visualization.Automation;
using System.Runtime.Serialization;
using System.Diagnostics.CodeAnalysis;
using torneTec.Visualization.PropertyGrid;
using System.ComponentModel;
using torneTec.Visualization.Instruments.MFCDeserialization;
using torneTec.Visualization.Instruments.Properties;
using System.Runtime.InteropServices.ComTypes;
using System.IO;
using torneTec.Common.Automation.Enums;
using torneTec.Common.Automation;
using System.Windows.Forms;

namespace torneTec.Visualization.Instruments
{
    /// <summary>
    /// Implements ISerializable, so the runtime uses GetObjectData and the protected constructor
    /// instead of copying fields itself, and the two must agree on entry names.
    /// </summary>
    [Serializable]
    public class MultiStateImportExportProvider : IImportExportProvider, ISerializable
    {
        #region private members
        /// <summary>
        /// All import and export work is delegated to this owner, and the provider keeps no other
        /// state.
        /// </summary>
        private MultiStateIntervals m_Owner;
        #endregion

        #region constructors
        public MultiStateImportExportProvider(MultiStateIntervals owner)
        {
            m_Owner = owner;
        }
        #endregion

        #region protected members
        /// <summary>
        /// Restores only the owner; the version entry written by GetObjectData is not read back, so
        /// it does not change how the object is rebuilt.
        /// </summary>
        protected MultiStateImportExportProvider(SerializationInfo info, StreamingContext context)
        {
            m_Owner = (MultiStateIntervals)info.GetValue("Owner", typeof(MultiStateIntervals));
        }
        #endregion

        #region IImportExportProvider Members

        /// <summary>
        /// Hidden from the property grid by Browsable(false), like Description and FileFormat; the
        /// text comes from the localized resources.
        /// </summary>
        [Browsable(false)]
        public string DefaultFileName
        {
            get
            {
                return Resources.MULTISTATEDISPLAY_IMPORTEXPORT_DEFAULTFILENAME;
            }
        }

        [Browsable(false)]
        public string Description
        {
            get
            {
                return Resources.MULTISTATEDISPLAY_IMPORTEXPORT_DESCRIPTION;
            }
        }

        [Browsable(false)]
        public string FileFormat
        {
            get
            {
                return Resources.MULTISTATEDISPLAY_CSVFILE_FILTER;
            }
        }

        /// <summary>
        /// Exceptions from ExportIntervals are not caught here and reach the caller; Import behaves
        /// the same way.
        /// </summary>
        public void Export(string path)
        {           
            m_Owner.ExportIntervals(path);
        }

        public void Import(string path)
        {
            m_Owner.ImportIntervals(path);
        }

        #endregion

        #region ISerializable Members

        /// <summary>
        /// Writes version 1 and the owner; the key "Owner" must match the name read in the
        /// protected constructor.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("MultiStateImportExportProviderVersion", 1);
            info.AddValue("Owner", m_Owner, typeof(MultiStateIntervals));
        }

        #endregion
    }
}

namespace torneTec.Visualization.Instruments.MFCDeserialization
{
    /// <summary>
    /// Reads one sound setting from a stream in this order: an unused Int32, the enabled flag, the
    /// sound file path and a play mode.
    /// </summary>
    internal class SoundReader
    {
        /// <summary>
        /// Mode value that marks continuous playback; any other stored mode makes PlayContinous
        /// false.
        /// </summary>
        private const Int32 PLAY_CONTINOUS = 1;

        private Boolean m_Enabled;
        private String m_Path;
        private Int32 m_Mode;

        internal void DoPropExchange(IStream streamToRead)
        {
            // The leading Int32 is read and discarded so that the following fields line up.
            BaseTypeReader.ReadInt32(streamToRead);
            m_Enabled = BaseTypeReader.ReadBool(streamToRead);
            m_Path = BaseTypeReader.ReadString(streamToRead);
            // The path is passed by reference, so Register can replace the stored path before Path
            // exposes it.
            InstrumentRelatedFileManagerAccess.Register(ref m_Path);
            m_Mode = BaseTypeReader.ReadInt32(streamToRead);
        }

        /// <summary>
        /// Getter-Methode fuer m_enabled
        /// </summary>
        internal Boolean Enabled
        {
            get { return m_Enabled; }
        }

        /// <summary>
        /// Getter-Methode fuer currentSound
        /// </summary>
        internal String Path
        {
            get { return m_Path; }
        }

        /// <summary>
        /// Getter-Methode fuer PlaySoundContinously
        /// </summary>
        internal Boolean PlayContinous
        {
            // Example: a stored mode of 1 gives true, and 0 or 2 give false.
            get { return (m_Mode == PLAY_CONTINOUS); }
        }
    }

    /// <summary>
    /// Collection reader for messages that passes the archive version to its base and supplies a
    /// plain OpEltReader for each element.
    /// </summary>
    internal class MessageCollectionReader : OpEltCollectionSubsetReader
    {
        // Constructor: here's where we call the base class constructor
        internal MessageCollectionReader(uint archiveVersion)
            : base(archiveVersion)
        {
        }

        /// <summary>
        /// Returns a new OpEltReader on every call, so elements never share a reader.
        /// </summary>
        public override OpEltReader CreateOpEltReader()
        {
            return new OpEltReader();
        }
    }

    /// <summary>
    /// Reads the text format of messages: font and color, alignment, and, depending on the saved
    /// version, value display, off text and word wrap.
    /// </summary>
    internal class MessagePropertiesReader
    {
        private System.Drawing.Font m_Font;
        private System.Drawing.Color m_TextColor;
        private Int32 m_VAlignment;
        private Int32 m_HAlignment;
        /// <summary>
        /// These three keep their defaults (false, empty text, false) when the saved version is too
        /// old to contain them.
        /// </summary>
        private Boolean m_DisplayValue = false;
        private string m_OffText = "";
        private Boolean m_WordWrap = false;

        internal void DoPropExchange(IStream streamToRead, uint archiveVersion)
        {
            // Default saved version for archives older than MakeLong(0, 2), which carry no version
            // field of their own.
            Int32 savedVersion = BaseTypeReader.MakeLong((short)0, (short)1);
            // Only archives at MakeLong(0, 2) or newer store an explicit version here; the same
            // test below decides whether the alignments are Int32 or Int16.
            if (BaseTypeReader.MakeLong((short)0, (short)2) <= archiveVersion)
                savedVersion = BaseTypeReader.ReadInt32(streamToRead);

            m_Font = BaseTypeReader.ReadFont(streamToRead);
            m_TextColor = BaseTypeReader.ReadColor(streamToRead);

            // Horizontal comes before vertical in both layouts; the values are kept as Int32 and
            // turned into enums only in Alignment.
            if (BaseTypeReader.MakeLong((short)0, (short)2) <= archiveVersion)
            {
                m_HAlignment = BaseTypeReader.ReadInt32(streamToRead);
                m_VAlignment = BaseTypeReader.ReadInt32(streamToRead);
            }
            else
            {
                m_HAlignment = BaseTypeReader.ReadInt16(streamToRead);
                m_VAlignment = BaseTypeReader.ReadInt16(streamToRead);
            }

            // The display value flag and off text exist from saved version MakeLong(1, 2); an
            // older version skips both reads.
            if (savedVersion >= BaseTypeReader.MakeLong((short)1, (short)2))
            {
                m_DisplayValue = BaseTypeReader.ReadBool(streamToRead);
                m_OffText = BaseTypeReader.ReadString(streamToRead);
            }

            // Word wrap needs saved version MakeLong(2, 2) or newer, so a version that passes the
            // previous test but not this one gets display value and off text but keeps word wrap
            // false.
            if (savedVersion >= BaseTypeReader.MakeLong((short)2, (short)2))
            {
                m_WordWrap = BaseTypeReader.ReadBool(streamToRead);
            }
            // The variant reader is built on the stream at this position and then discarded, so
            // whatever it reads is consumed and not kept.
            new VariantReader(streamToRead, archiveVersion);
        }
        /// <summary>
        /// Getter-Methode fuer font
        /// </summary>
        internal System.Drawing.Font Font
        {
            get { return m_Font; }
        }

        /// <summary>
        /// Getter-Methode fuer textColor
        /// </summary>
        internal System.Drawing.Color TextColor
        {
            get { return m_TextColor; }
        }

        /// <summary>
        /// Getter-Methode fuer alignment
        /// </summary>
        internal AlignmentConstants Alignment
        {
            // Combines the stored horizontal and vertical values into one AlignmentConstants,
            // casting each one to its own enum type first.
            get { return BaseTypeReader.GetAlignment((AlignmentHorizontalConstants)m_HAlignment, (AlignmentVerticalConstants)m_VAlignment); }
        }

        /// <summary>
        /// Getter-Methode fuer diplayValue
        /// </summary>
        internal Boolean DisplayValue
        {
            get { return m_DisplayValue; }
        }

        /// <summary>
        /// Getter-Methode fuer offTextString
        /// </summary>
        internal String OffText
        {
            get { return m_OffText; }
        }

        /// <summary>
        /// Getter-Methode fuer wordWrapEnabled
        /// </summary>
        internal Boolean WordWrapEnabled
        {
            get { return m_WordWrap; }
        }
    }
    /// <summary>
    /// Reads one message interval: the base interval data, then the message text and its value
    /// range.
    /// </summary>
    internal class MessageDataReader : IntervalReader
    {
        private string m_Text;
        /// <summary>
        /// Not read from the stream; it is filled in afterwards, for example by
        /// MessageMapReader.UpdateTextColor.
        /// </summary>
        private System.Drawing.Color m_TextColor;


        internal MessageDataReader(uint archiveVersion)
            : base(archiveVersion)
        {
        }

        /// <summary>
        /// The base part must be read first; newer archives then hold an Int32 that is skipped
        /// before the text.
        /// </summary>
        internal override void DoPropExchange(IStream streamToRead)
        {
            base.DoPropExchange(streamToRead);

            if (BaseTypeReader.MakeLong((short)0, (short)2) <= m_ArchiveVersion)
            {
                BaseTypeReader.ReadInt32(streamToRead);
            }
            m_Text = BaseTypeReader.ReadString(streamToRead);
            // The range is stored in m_RangeReader from the base class, not in a field of this
            // class.
            m_RangeReader = new RangeReader(streamToRead, m_ArchiveVersion);
        }

        internal System.Drawing.Color TextColor
        {
            get { return m_TextColor; }
            set { m_TextColor = value; }
        }

        internal String Text
        {
            get { return m_Text; }
        }
    }

    /// <summary>
    /// Reads the message map as a list of intervals, with MessageDataReader as the reader for each
    /// interval.
    /// </summary>
    internal class MessageMapReader : IntervalsReader
    {
        internal MessageMapReader(uint archiveVersion)
            : base(archiveVersion)
        {
        }

        /// <summary>
        /// Each interval reader gets this map's archive version, so both apply the same version
        /// tests.
        /// </summary>
        internal override IntervalReader GetIntervalReader()
        {
            return new MessageDataReader(m_ArchiveVersion);
        }

        /// <summary>
        /// For newer archives an Int32 comes before the interval data and is skipped before the
        /// base reads the list.
        /// </summary>
        internal override void DoPropExchange(IStream streamToRead)
        {
            if (BaseTypeReader.MakeLong((short)0, (short)2) <= m_ArchiveVersion)
            {
                BaseTypeReader.ReadInt32(streamToRead);
            }
            base.DoPropExchange(streamToRead);
        }

        /// <summary>
        /// Assigns the same color to every entry of m_IntervalList, casting each entry to
        /// MessageDataReader, the type GetIntervalReader creates.
        /// </summary>
        internal void UpdateTextColor(System.Drawing.Color color)
        {
            foreach (IntervalReader intervalReader in m_IntervalList)
            {
                MessageDataReader msgData = intervalReader as MessageDataReader;
                msgData.TextColor = color;
            }
        }
    }
}

namespace torneTec.Visualization.Instruments
{
    /// <summary>
    /// Properties of one interval row in the grid. The sort orders put IncludeMin first, then
    /// RangeMin, RangeMax and IncludeMax, with IntervalProperties last.
    /// </summary>
    public interface IPropertyGridIntervalCustom : INotifyPropertyChanged
    {
        /// <summary>
        /// Shown as a button cell with a default width of 20, the same as IncludeMax.
        /// </summary>
        [LocalizableDisplayName("MULTISTATEDISPLAY_DISPLAYNAME_INCLUDEMIN", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [LocalizableDescription("MULTISTATEDISPLAY_DESCRIPTION_INCLUDEMIN", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [TableCellDefaultWidth(20)]
        [OwnerDrawCell(typeof(ButtonCell))]
        [HelpIDAttribute(503423033)]
        [SortOrder(100)]
        ButtonCellConfigProvider IncludeMin { get; set; }

        /// <summary>
        /// Drawn as a numeric button cell and edited through NumericCellButtonControl, the same as
        /// RangeMax.
        /// </summary>
        [LocalizableDisplayName("MULTISTATEDISPLAY_DISPLAYNAME_RANGEMIN", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [LocalizableDescription("MULTISTATEDISPLAY_DESCRIPTION_RANGEMIN", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [OwnerDrawCell(typeof(NumericButtonCell))]
        [EditControlCell(typeof(NumericCellButtonControl))]
        [HelpIDAttribute(503423030)]
        [SortOrder(99)]
        ValuePairConfigProvider RangeMin { get; set; }

        [LocalizableDisplayName("MULTISTATEDISPLAY_DISPLAYNAME_INCLUDEMAX", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [LocalizableDescription("MULTISTATEDISPLAY_DESCRIPTION_INCLUDEMAX", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [TableCellDefaultWidth(20)]
        [OwnerDrawCell(typeof(ButtonCell))]
        [HelpIDAttribute(503423032)]
        [SortOrder(97)]
        ButtonCellConfigProvider IncludeMax { get; set; }

        [OwnerDrawCell(typeof(NumericButtonCell))]
        [SortOrder(98)]
        [LocalizableDisplayName("MULTISTATEDISPLAY_DISPLAYNAME_RANGEMAX", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [LocalizableDescription("MULTISTATEDISPLAY_DESCRIPTION_RANGEMAX", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [EditControlCell(typeof(NumericCellButtonControl))]
        [HelpIDAttribute(503423031)]
        ValuePairConfigProvider RangeMax { get; set; }
        
        /// <summary>
        /// Read-only, so the grid can show the interval object but cannot replace it.
        /// </summary>
        [ExtendedPropertyGrid]
        [LocalizableDisplayName("MULTISTATEDISPLAY_DISPLAYNAME_INTERVAL", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [LocalizableDescription("MULTISTATEDISPLAY_DESCRIPTION_INTERVAL", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [HelpIDAttribute(503423012)]
        [SortOrder(90)]
        MultiStateIntervalBase IntervalProperties { get; }

    }
}
