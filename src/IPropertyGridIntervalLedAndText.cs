/*
 * Combines the LED interval row with a text label: the same toggles, bounds and LED color as
 * IPropertyGridIntervalLed, plus a Text column. Members declare only grid metadata through
 * attributes: localized resource keys, owner-drawn cell and edit-control types, default widths,
 * help IDs and a SortOrder. The SortOrder sequence runs 100, 99, 98, 97, 90, 80, so Text has the
 * lowest value, below the color. No behaviour lives here; implementers hold the values, and the
 * INotifyPropertyChanged base gives them the PropertyChanged event.
 */
using System.ComponentModel;
using System.Drawing;
using torneTec.Visualization;
using torneTec.Visualization.PropertyGrid;

namespace torneTec.Visualization.Instruments
{
    public interface IPropertyGridIntervalLedAndText : INotifyPropertyChanged
    {
        /// <summary>
        /// IncludeMin has SortOrder 100, the highest in this interface, and the default width of 20
        /// that it shares with IncludeMax.
        /// </summary>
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
        /// Attribute order differs from IPropertyGridIntervalLed, but the set of attributes is the
        /// same. Only the attributes themselves affect how the field is shown.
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

        /// <summary>
        /// RangeMax uses the same cell pair as RangeMin. Neither sets TableCellDefaultWidth, so no
        /// default width is given for them here.
        /// </summary>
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
        /// IncludeMax has SortOrder 97, directly after RangeMax at 98, and mirrors IncludeMin in
        /// cell type and width.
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
        /// HelpID 503423014 and the resource keys are the same as for LedColor in
        /// IPropertyGridIntervalLed.
        /// </summary>
        [HelpID(503423014)]
        [LocalizableDescription("MULTISTATEDISPLAY_DESCRIPTION_LEDCOLOR", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [LocalizableDisplayName("MULTISTATEDISPLAY_DISPLAYNAME_LEDCOLOR", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument"), SortOrder(90)]
        [AlphaChannelSupported]
        Color LedColor
        {
            get;
            set;
        }

        /// <summary>
        /// Text is the widest column, with a default width of 100 against 20 for the toggles. Its
        /// help ID and resource keys match Text in IPropertyGridIntervalText, but its SortOrder is
        /// 80 here and 90 there.
        /// </summary>
        [LocalizableDescription("MULTISTATEDISPLAY_DESCRIPTION_TEXT", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [LocalizableDisplayName("MULTISTATEDISPLAY_DISPLAYNAME_TEXT", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument"), SortOrder(80)]
        [TableCellDefaultWidth(100)]
        [HelpID(503423017)]
        string Text
        {
            get;
            set;
        }
    }
}
