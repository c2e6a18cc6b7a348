/*
 * Describes an interval-to-text row for the owner-drawn grid: two toggles, numeric bounds and a
 * Text value, with no LED color. Members carry only metadata attributes. They reuse the same
 * resource keys, cell types and help IDs as the matching members of
 * IPropertyGridIntervalLedAndText. SortOrder runs 100, 99, 98, 97, 90.
 */
using System.ComponentModel;
using torneTec.Visualization;
using torneTec.Visualization.PropertyGrid;

namespace torneTec.Visualization.Instruments
{
    /// <summary>
    /// Like the other interval interfaces, it extends INotifyPropertyChanged and declares no events
    /// of its own.
    /// </summary>
    public interface IPropertyGridIntervalText : INotifyPropertyChanged
    {
        [LocalizableDescription("MULTISTATEDISPLAY_DESCRIPTION_INCLUDEMIN", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [LocalizableDisplayName("MULTISTATEDISPLAY_DISPLAYNAME_INCLUDEMIN", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [OwnerDrawCell(typeof(ButtonCell))]
        [SortOrder(100)]
        [TableCellDefaultWidth(20)]
        ButtonCellConfigProvider IncludeMin
        {
            get;
            set;
        }

        /// <summary>
        /// RangeMin and RangeMax pair NumericButtonCell for drawing with NumericCellButtonControl
        /// for editing, the same combination used in both LED interfaces.
        /// </summary>
        [EditControlCell(typeof(NumericCellButtonControl))]
        [LocalizableDescription("MULTISTATEDISPLAY_DESCRIPTION_RANGEMIN", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [LocalizableDisplayName("MULTISTATEDISPLAY_DISPLAYNAME_RANGEMIN", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [OwnerDrawCell(typeof(NumericButtonCell))]
        [SortOrder(99)]
        ValuePairConfigProvider RangeMin
        {
            get;
            set;
        }

        [LocalizableDescription("MULTISTATEDISPLAY_DESCRIPTION_RANGEMAX", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [LocalizableDisplayName("MULTISTATEDISPLAY_DISPLAYNAME_RANGEMAX", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [EditControlCell(typeof(NumericCellButtonControl))]
        [OwnerDrawCell(typeof(NumericButtonCell))]
        [SortOrder(98)]
        ValuePairConfigProvider RangeMax
        {
            get;
            set;
        }

        /// <summary>
        /// IncludeMax mirrors IncludeMin, with ButtonCell and width 20, and differs only in its
        /// resource keys and SortOrder 97.
        /// </summary>
        [OwnerDrawCell(typeof(ButtonCell))]
        [LocalizableDisplayName("MULTISTATEDISPLAY_DISPLAYNAME_INCLUDEMAX", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [LocalizableDescription("MULTISTATEDISPLAY_DESCRIPTION_INCLUDEMAX", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [SortOrder(97)]
        [TableCellDefaultWidth(20)]
        ButtonCellConfigProvider IncludeMax
        {
            get;
            set;
        }

        /// <summary>
        /// Text takes SortOrder 90, the value LedColor uses in the LED interfaces; this interface
        /// has no color member. It keeps default width 100 and help ID 503423017.
        /// </summary>
        [HelpID(503423017)]
        [LocalizableDescription("MULTISTATEDISPLAY_DESCRIPTION_TEXT", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [LocalizableDisplayName("MULTISTATEDISPLAY_DISPLAYNAME_TEXT", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument"), SortOrder(90)]
        [TableCellDefaultWidth(100)]
        string Text
        {
            get;
            set;
        }
    }
}
