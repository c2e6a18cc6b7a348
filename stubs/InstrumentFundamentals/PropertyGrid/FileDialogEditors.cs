// Stand-in of the host framework: property-grid editors that pick a picture or a wave file.
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;

namespace torneTec.Common.CSharp.Design
{
    public class PictureFileDialogUITypeEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Filter = "Pictures (*.bmp;*.gif;*.jpg;*.jpeg;*.png;*.ico)|*.bmp;*.gif;*.jpg;*.jpeg;*.png;*.ico|All files (*.*)|*.*";
                dialog.FileName = value as string;
                return dialog.ShowDialog() == DialogResult.OK ? dialog.FileName : value;
            }
        }
    }
}

namespace torneTec.Visualization.PropertyGrid
{
    public class WaveFileDialogUITypeEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Filter = "Wave files (*.wav)|*.wav|All files (*.*)|*.*";
                dialog.FileName = value as string;
                return dialog.ShowDialog() == DialogResult.OK ? dialog.FileName : value;
            }
        }
    }

    public class CaptionAllignmentUIEditor : UITypeEditor
    {
    }

    public class ButtonCell
    {
    }

    public class NumericButtonCell
    {
    }

    public class NumericCellButtonControl
    {
    }

    public class ImportOwnerDrawButtonCell
    {
    }

    public class ExportOwnerDrawButtonCell
    {
    }
}
