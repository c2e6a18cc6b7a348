/*
 * Describes one row of interval-to-LED settings for an owner-drawn property grid or table: a lower
 * and upper bound, a toggle beside each bound, and the LED color. Each member carries only
 * attributes. These set its localized name and description from the shared resource set, its cell
 * renderer and editor, its column width and its position. SortOrder values fall in declaration
 * order: 100, 99, 98, 97, 90.
 */
using System.ComponentModel;
using System.Drawing;
using torneTec.Visualization;
using torneTec.Visualization.PropertyGrid;


namespace torneTec.Visualization.Instruments
{
    /// <summary>
    /// Extending INotifyPropertyChanged lets a view bound to an implementation learn of edits
    /// through PropertyChanged; the interface itself holds no change logic.
    /// </summary>
    public interface IPropertyGridIntervalLed : INotifyPropertyChanged
    {
        /// <summary>
        /// The toggle cells use ButtonCell with a default width of 20. The numeric bound cells
        /// between them set no width here.
        /// </summary>
        [LocalizableDescription("MULTISTATEDISPLAY_DESCRIPTION_INCLUDEMIN", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [LocalizableDisplayName("MULTISTATEDISPLAY_DISPLAYNAME_INCLUDEMIN", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [OwnerDrawCell(typeof(ButtonCell))]
        [TableCellDefaultWidth(20)]
        [SortOrder(100)]
        ButtonCellConfigProvider IncludeMin
        {
            get;
            set;
        }

        /// <summary>
        /// Both bounds use the same renderer and edit control, NumericButtonCell and
        /// NumericCellButtonControl, so they are drawn and edited alike. Only their resource keys
        /// and SortOrder differ.
        /// </summary>
        [OwnerDrawCell(typeof(NumericButtonCell))]
        [EditControlCell(typeof(NumericCellButtonControl))]
        [LocalizableDescription("MULTISTATEDISPLAY_DESCRIPTION_RANGEMIN", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [LocalizableDisplayName("MULTISTATEDISPLAY_DISPLAYNAME_RANGEMIN", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [SortOrder(99)]
        ValuePairConfigProvider RangeMin
        {
            get;
            set;
        }

        [OwnerDrawCell(typeof(NumericButtonCell))]
        [EditControlCell(typeof(NumericCellButtonControl))]
        [LocalizableDescription("MULTISTATEDISPLAY_DESCRIPTION_RANGEMAX", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [LocalizableDisplayName("MULTISTATEDISPLAY_DISPLAYNAME_RANGEMAX", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [SortOrder(98)]
        ValuePairConfigProvider RangeMax
        {
            get;
            set;
        }

        [LocalizableDescription("MULTISTATEDISPLAY_DESCRIPTION_INCLUDEMAX", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [OwnerDrawCell(typeof(ButtonCell))]
        [LocalizableDisplayName("MULTISTATEDISPLAY_DISPLAYNAME_INCLUDEMAX", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [TableCellDefaultWidth(20)]
        [SortOrder(97)]
        ButtonCellConfigProvider IncludeMax
        {
            get;
            set;
        }

        /// <summary>
        /// HelpID 503423014, SortOrder 90 and the resource keys match LedColor in
        /// IPropertyGridIntervalLedAndText, so both interfaces present the color the same way.
        /// </summary>
        [LocalizableDescription("MULTISTATEDISPLAY_DESCRIPTION_LEDCOLOR", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [LocalizableDisplayName("MULTISTATEDISPLAY_DISPLAYNAME_LEDCOLOR", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument"),
        AlphaChannelSupported, HelpID(503423014), SortOrder(90)]
        Color LedColor
        {
            get;
            set;
        }
    }
}
