// Stand-in of the host framework: small interfaces and delegates shared by instruments and host.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace torneTec.Visualization
{
    public interface IEnvironmentInfo
    {
        string WorkingRoot { get; }
    }

    public interface IInstrumentIcon : IDisposable
    {
        Icon Icon { get; }
    }

    public delegate void ObjectChangedEventHandler(object sender, EventArgs e);

    public interface INotifyObjectChanged
    {
        event ObjectChangedEventHandler ObjectChanged;
    }

    public interface IParentWindow
    {
        bool Capture { get; set; }
        Cursor Cursor { get; set; }
        void Invalidate(Rectangle rect);
        Control Parent { get; }
    }
}
