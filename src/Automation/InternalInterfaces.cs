/*
 * Plain .NET counterparts of the COM automation interfaces, without COM attributes, Guids or
 * dispatch ids, and with lower-case parameters. Members that lead to other objects, such as a
 * state's parts or the global settings, still return the public IVi interfaces. The interval's
 * members are split across three interfaces: IMultiStateIntervalInternal (Remove only),
 * IRangeBaseInternal (the four bounds) and IRangeIncludeMinMaxInternal (the two flags). The
 * reordering methods have no counterpart here.
 */
using System.Collections;
using torneTec.Common.Automation.Enums;

namespace torneTec.Visualization.Automation.Internal
{
    public interface ILedInternal
    {
        int Color { get; set; }
        bool Enabled { get; set; }
    }

    public interface IMessageInternal
    {
        bool Enabled { get; set; }
        int Color { get; set; }
        string Text { get; set; }
    }

    public interface ISoundInternal
    {
        bool Enabled { get; set; }
        string Path { get; set; }
        bool ContinuousPlay { get; set; }
        bool Embedded { get; set; }
    }

    public interface IMultiStatePictureInternal
    {
        AlignmentConstants Alignment { get; set; }
        string Path { get; set; }
        PictureStyleConstants Style { get; set; }
        bool Enabled { get; set; }
        bool Embedded { get; set; }
    }

    public interface IMultiStateIntervalBaseInternal
    {
        IViLed Led { get; }
        IViMessage Message { get; }
        IViMultiStatePicture Picture { get; }
        IViSound Sound { get; }
    }

    public interface IMultiStateIntervalInternal
    {
        bool Remove();
    }

    public interface IMultiStateIntervalsInternal
    {
        void Export(string fullPath);
        void Import(string fullPath);
        IViMultiStateInterval Add();
        int Count { get; }
        /// <summary>
        /// Here enumeration and indexing are ordinary methods. The DispIds that make them the
        /// enumerator and default member for COM exist only on IViMultiStateIntervals.
        /// </summary>
        IEnumerator GetEnumerator();
        IViMultiStateInterval Item(int index);
    }

    public interface IMultiStateLayoutSettingsInternal
    {
        MultiStateLayoutConstants Mode { get; set; }
        int PercentageTextToLedRatio { get; set; }
    }

    public interface IMultiStateLedSettingsInternal
    {
        int FrameColor { get; set; }
        FrameStyleConstants FrameStyle { get; set; }
        bool ReflectionVisible { get; set; }
        LedStyleConstants Style { get; set; }
    }

    public interface IMultiStateTextSettingsInternal
    {
        AlignmentConstants Alignment { get; set; }
        bool DisplayValue { get; set; }
        IFontWrapper Font { get; }
        bool WordWrap { get; set; }
    }

    public interface IMultiStateGlobalSettingsInternal
    {
        IViMultiStateLayoutSettings TextAndLedAlignment { get; }
        IViMultiStateLedSettings Led { get; }
        IViMultiStateTextSettings Text { get; }
    }

    public interface IMultiStateDisplayInstrumentInternal
    {
        /// <summary>
        /// Holds only the multi-state members of IViMultiStateDisplayInstrument. Name, position,
        /// selection and the other general members are absent.
        /// </summary>
        IViMultiStateIntervalBase DefaultState { get; }
        IViMultiStateGlobalSettings GlobalSettings { get; }
        IViMultiStateIntervals States { get; }
        MultiStateDisplayModeConstants DisplayMode { get; set; }
        IViMultiStateInterval ActiveState { get; }
    }

    public interface IRangeBaseInternal
    {
        double RangeMaxConverted { get; set; }
        double RangeMaxSource { get; set; }
        double RangeMinConverted { get; set; }
        double RangeMinSource { get; set; }
    }

    public interface IRangeIncludeMinMaxInternal
    {
        bool IncludeMax { get; set; }
        bool IncludeMin { get; set; }
    }
}
