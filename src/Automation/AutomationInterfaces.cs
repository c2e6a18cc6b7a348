/*
 * Declares the COM automation model of a multi-state display instrument. The instrument exposes a
 * collection of states (intervals) that can be added, indexed, enumerated, imported and exported,
 * along with its active state, a default state without a range, and global layout, LED and text
 * settings. Each interval has the same four parts as the default state, plus bounds and reordering
 * methods. The event interfaces are IDispatch-only.
 */
using System.Collections;
using System.Runtime.InteropServices;
using torneTec.Common.Automation.Enums;

namespace torneTec.Visualization.Automation
{
    /// <summary>
    /// The Guid is the interface's identity in COM. Changing it, or the order or signatures of
    /// members of a dual interface, breaks clients bound to the old layout. A dual interface serves
    /// both vtable and IDispatch callers.
    /// </summary>
    [ComVisible(true)]
    [Guid("6EAE242C-E795-4682-B339-ED8CF8515431")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IViLed
    {
        bool Enabled { get; set; }
        int Color { get; set; }
    }

    [ComVisible(true)]
    [Guid("22AA77AC-7BAB-45A9-8B25-DF7B8E37FC9E")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IViMessage
    {
        string Text { get; set; }
        int Color { get; set; }
        bool Enabled { get; set; }
    }

    [ComVisible(true)]
    [Guid("1FEEC99D-6314-4FB4-8D47-109047E5E510")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IViSound
    {
        bool Enabled { get; set; }
        string Path { get; set; }
        bool ContinuousPlay { get; set; }
        bool Embedded { get; set; }
    }

    [ComVisible(true)]
    [Guid("20993C71-2F91-4B1F-9BB3-EA4A038A2DA0")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IViMultiStatePicture
    {
        string Path { get; set; }
        PictureStyleConstants Style { get; set; }
        AlignmentConstants Alignment { get; set; }
        bool Enabled { get; set; }
        bool Embedded { get; set; }
    }

    [ComVisible(true)]
    [Guid("D3184AA6-B4EA-4D98-8986-691EE0D54016")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IViMultiStateIntervalBase
    {
        /// <summary>
        /// These are the parts a state shows. The default state is reached only through this
        /// interface, so it has no bounds, no include flags and no Remove or move methods.
        /// </summary>
        IViSound Sound { get; }
        IViMultiStatePicture Picture { get; }
        IViLed Led { get; }
        IViMessage Message { get; }
    }

    [ComVisible(true)]
    [Guid("FCB4CB6C-6CB7-4B5C-8BB6-057B737120FF")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IViMultiStateInterval
    {
        /// <summary>
        /// The four parts are declared again rather than inherited from IViMultiStateIntervalBase.
        /// A .NET interface exported to COM carries only its own members, so inherited ones would
        /// be unreachable for COM clients.
        /// </summary>
        IViSound Sound { get; }
        IViMultiStatePicture Picture { get; }
        IViLed Led { get; }
        IViMessage Message { get; }
        bool IncludeMax { get; set; }
        bool IncludeMin { get; set; }
        /// <summary>
        /// Each bound exists twice, as a Source and a Converted value, and all four are set
        /// independently. Nothing in this interface ties the two scales together or keeps min below
        /// max.
        /// </summary>
        double RangeMinSource { get; set; }
        double RangeMaxSource { get; set; }
        double RangeMinConverted { get; set; }
        double RangeMaxConverted { get; set; }
        bool Remove();
        void MoveDown();
        void MoveUp();
        void MoveToTop();
        void MoveToBottom();
    }

    [ComVisible(true)]
    [Guid("F42EBB63-2843-48E6-B330-A81185E6EA3D")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IViMultiStateIntervals
    {
        int Count { get; }
        void Import(string FullPath);
        void Export(string FullPath);
        IViMultiStateInterval Add();
        /// <summary>
        /// DispId -4 is DISPID_NEWENUM, the id through which COM clients ask for an enumerator in a
        /// For Each loop.
        /// </summary>
        [DispId(-4)]
        IEnumerator GetEnumerator();
        /// <summary>
        /// DispId 0 is DISPID_VALUE, which makes Item the default member, so late-bound clients can
        /// write States(i).
        /// </summary>
        [DispId(0)]
        IViMultiStateInterval Item(int Index);
    }

    [ComVisible(true)]
    [Guid("8CC517E0-A456-4408-BD9A-1D24B9F333B8")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IViMultiStateLayoutSettings
    {
        MultiStateLayoutConstants Mode { get; set; }
        int PercentageTextToLedRatio { get; set; }
    }

    [ComVisible(true)]
    [Guid("A71A560C-0D7D-4B4A-BB35-12F9D9EDB744")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IViMultiStateLedSettings
    {
        LedStyleConstants Style { get; set; }
        bool ReflectionVisible { get; set; }
        int FrameColor { get; set; }
        FrameStyleConstants FrameStyle { get; set; }
    }

    [ComVisible(true)]
    [Guid("E9BCB086-12E9-470A-9FB3-296170362750")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IViMultiStateTextSettings
    {
        /// <summary>
        /// This property is get-only, so the font is changed through the returned IFontWrapper
        /// rather than by assigning a new one.
        /// </summary>
        IFontWrapper Font { get; }
        bool DisplayValue { get; set; }
        bool WordWrap { get; set; }
        AlignmentConstants Alignment { get; set; }
    }

    [ComVisible(true)]
    [Guid("F472C3CB-3C20-4FAA-8285-45150D7770E8")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IViMultiStateGlobalSettings
    {
        IViMultiStateLayoutSettings TextAndLedAlignment { get; }
        IViMultiStateTextSettings Text { get; }
        IViMultiStateLedSettings Led { get; }
    }

    [ComVisible(true)]
    [Guid("5EB314C1-9860-474F-B5F0-C992FA1CC0BA")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IViMultiStateDisplayInstrument
    {
        IViMultiStateIntervals States { get; }
        /// <summary>
        /// ActiveState has the full interval type with bounds and move methods. DefaultState has
        /// only the four parts.
        /// </summary>
        IViMultiStateInterval ActiveState { get; }
        IViMultiStateIntervalBase DefaultState { get; }
        IViMultiStateGlobalSettings GlobalSettings { get; }
        MultiStateDisplayModeConstants DisplayMode { get; set; }
        IViMinMaxValue MinMaxValue { get; }
        string Name { get; set; }
        string TypeName { get; }
        IRectangle Position { get; }
        int UniqueID { get; }
        object Parent { get; }
        SelectionBorderStyle SelectionBorderStyle { get; set; }
        bool Selected { get; }
        bool IsMainItem { get; set; }
        bool Active { get; set; }
        IViBackgroundTransparent Background { get; }
        IViBorder Border { get; }
        IViCaptions Captions { get; }
        IViOpElt OperatingElement { get; }
        bool UseCustomFonts { get; set; }
        bool UseCustomColors { get; set; }
        object MainVariable { get; set; }
        IViCustomValueConversion CustomValueConversion { get; }
        IViDisplaySettings DisplaySettings { get; }
        double Value { get; set; }
        void Delete();
        void Deselect();
        void Select();
        void SelectMulti();
        void MoveDown();
        void MoveUp();
        void MoveToTop();
        void MoveToBottom();
    }

    /// <summary>
    /// The handler receives the state that was active before the change, not the new one.
    /// </summary>
    public delegate void IMultiStateDisplayInstrumentEvents_ActiveStateChanged_EventHandler(IViMultiStateDisplayInstrument Instrument, IViMultiStateInterval OldState);

    /// <summary>
    /// Holds the .NET event. It shares its name with the interface in COMEvents but has its own
    /// Guid, so COM treats the two as distinct.
    /// </summary>
    [ComVisible(true)]
    [Guid("851BD025-DD45-4812-BD4B-0FBAF2B99D17")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IViMultiStateDisplayInstrumentEvents
    {
        event IMultiStateDisplayInstrumentEvents_ActiveStateChanged_EventHandler ActiveStateChanged;
    }
}

namespace torneTec.Visualization.Automation.COMEvents
{
    /// <summary>
    /// This is the shape a COM event sink implements: one dispatch method named like the .NET
    /// event. DispId 1 must stay fixed so late-bound sinks keep receiving the call under the same
    /// id.
    /// </summary>
    [ComVisible(true)]
    [Guid("88709EB8-2BDB-4073-8821-AD7CCC640812")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IViMultiStateDisplayInstrumentEvents
    {
        [DispId(1)]
        void ActiveStateChanged(IViMultiStateDisplayInstrument Instrument, IViMultiStateInterval OldState);
    }
}
