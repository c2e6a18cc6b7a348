/*
 * Property-grid editor that shows a MultiStateDisplayLayoutControl as a drop-down and returns the
 * value chosen in it.
 */
namespace torneTec.Visualization.Instruments.UITypeEditors
{
    using System;
    using System.ComponentModel;
    using System.Drawing.Design;
    using System.Windows.Forms;
    using System.Windows.Forms.Design;

    internal class LayoutUITypeEditor : UITypeEditor
    {
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Without an editor service, null is returned rather than the incoming value.
            object selectedValue = null;
            IWindowsFormsEditorService service = (IWindowsFormsEditorService) provider.GetService(typeof(IWindowsFormsEditorService));
            if (service != null)
            {
                MultiStateDisplayLayoutControl control = new MultiStateDisplayLayoutControl(context, service, value);
                // DropDownControl blocks until the drop-down closes, so SelectedValue is read
                // afterwards and before the control is disposed.
                service.DropDownControl(control);
                selectedValue = control.SelectedValue;
                control.Dispose();
            }
            return selectedValue;
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }
    }
}
