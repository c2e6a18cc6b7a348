// Stand-in of the host framework: internal capability interfaces implemented by the instrument base class.
namespace torneTec.Visualization.Automation.Internal
{
    public interface IInstrumentCoreInternal
    {
        string Name { get; set; }
        string TypeName { get; }
        IRectangle Position { get; }
        int UniqueID { get; }
        object Parent { get; }
        SelectionBorderStyle SelectionBorderStyle { get; set; }
        bool Selected { get; }
        bool IsMainItem { get; set; }
        bool Active { get; set; }
        void Delete();
        void Deselect();
        void Select();
        void SelectMulti();
    }

    public interface IZOrderInternal
    {
        void MoveDown();
        void MoveUp();
        void MoveToTop();
        void MoveToBottom();
    }

    public interface ISupportsMinMaxValueInternal
    {
        IViMinMaxValue MinMaxValue { get; }
    }

    public interface ISupportsBackgroundTransparentInternal
    {
        IViBackgroundTransparent Background { get; }
    }

    public interface ISupportsBorderInternal
    {
        IViBorder Border { get; }
    }

    public interface ISupportsCaptionsInternal
    {
        IViCaptions Captions { get; }
    }

    public interface ISupportsCustomFontInternal
    {
        bool UseCustomFonts { get; set; }
    }

    public interface ISupportsCustomColorInternal
    {
        bool UseCustomColors { get; set; }
    }

    public interface ISupportsMainVariableInternal
    {
        object MainVariable { get; set; }
        IViCustomValueConversion CustomValueConversion { get; }
    }

    public interface ISupportsDisplaySettingsInternal
    {
        IViDisplaySettings DisplaySettings { get; }
    }

    public interface ISupportsValueAsDoubleInternal
    {
        double Value { get; set; }
    }

    public interface ISupportsOpEltsInternal
    {
        IViOpElt OperatingElement { get; }
    }
}
