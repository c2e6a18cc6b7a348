/*
 * Drop-down editor in which the user chooses where the LED sits relative to the text (full size,
 * left, right, top or bottom) and sets the text share in percent, with a live preview painted on
 * the control. It edits either the single MultiStateLayoutSettings passed as value or, when value
 * is null and the context instance is an object array, every MultiStateGlobalSettings in that
 * array. On Load the mode and ratio are read in, the slider is placed and the preview rectangles
 * are computed. After that, button clicks and slider moves update m_Mode, the ratio controls and
 * the bounds before OnPaint redraws. OK writes the values back and Cancel discards them, and both
 * close the drop-down through the editor service.
 */
using System;
using System.ComponentModel.Design;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Windows.Forms.Design.Behavior;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using torneTec.Common.Automation.Enums;
using torneTec.Visualization.Instruments.Properties;
using System.Drawing.Text;

namespace torneTec.Visualization.Instruments
{
    /// <summary>
    /// Custom display of a multistate display layout in a property grid
    /// </summary>
    public partial class MultiStateDisplayLayoutControl : UserControl, IParentWindow
    {
        /// <summary>
        /// Set only when a non-null value is passed; Load, PercentualTextToLedRatio and OK use it
        /// whenever m_Context is null.
        /// </summary>
        private MultiStateLayoutSettings m_LayoutSettings = null;
        /// <summary>
        /// Set only when value is null and the context instance is an object array; whether it is
        /// non-null chooses the multi-selection path in Load, PercentualTextToLedRatio and OK.
        /// </summary>
        private ITypeDescriptorContext m_Context = null;
        /// <summary>
        /// Shows range and format errors beside the ratio text box during validation.
        /// </summary>
        private ErrorProvider m_ErrorProvider;

        private IWindowsFormsEditorService m_Service = null;
        /// <summary>
        /// KeyHandler swaps this with m_BackupValue on Return and Escape, and Cancel sets it to
        /// null; the layout settings themselves are written only by OK.
        /// </summary>
        private object m_SelectedValue;
        private object m_BackupValue;

        /// <summary>
        /// Preview areas for the LED ellipse and the sample text; CalculateBounds recomputes them
        /// and OnPaint draws them.
        /// </summary>
        private Rectangle m_LedBounds = Rectangle.Empty;
        private Rectangle m_TextBounds = Rectangle.Empty;
        /// <summary>
        /// 0 is full size, 1 LED left, 2 LED right, 3 LED top and 4 LED bottom, as set by the
        /// buttons; GetUniqueMode returns 5 when the selected objects disagree.
        /// </summary>
        private int m_Mode = 5;

        public MultiStateDisplayLayoutControl(ITypeDescriptorContext context, IWindowsFormsEditorService edSvc, object value)
        {
            // Must run first, because every handler attached below refers to controls that
            // InitializeComponent creates.
            InitializeComponent();
            m_Service = edSvc;
            this.KeyDown += new KeyEventHandler(KeyHandler);

            // With automatic validation off, On_textbox_Ratio_Validating runs only through the
            // explicit ValidateChildren call in textBox_Ratio_TextChanged.
            this.AutoValidate = AutoValidate.Disable;
            m_ErrorProvider = new ErrorProvider(this);

            // A non-null value selects single-object editing; only a null value together with an
            // object-array instance selects multi-object editing.
            if (value != null)
                m_LayoutSettings = value as MultiStateLayoutSettings;
            else if (context.Instance is object[])
                m_Context = context;
           
            // Paints off-screen, because CalculateBounds invalidates the whole control on every
            // slider change.
            this.DoubleBuffered = true;

            //Register keydown event to each button
            button_LEDLeft.KeyDown += new KeyEventHandler(buttonKeyDown);
            // A key pressed while a child control has focus goes to that child and not to this
            // control's KeyDown, so Escape is wired on each child here; Return on a child confirms
            // only on the slider, through trackBar_Ratio_KeyDown.
            button_LedRight.KeyDown += new KeyEventHandler(buttonKeyDown);
            button_LedTop.KeyDown += new KeyEventHandler(buttonKeyDown);
            button_LedBottom.KeyDown += new KeyEventHandler(buttonKeyDown);
            trackBar_Ratio.KeyDown += new KeyEventHandler(buttonKeyDown);
            button_FullSize.KeyDown += new KeyEventHandler(buttonKeyDown);
            label_Ratio.KeyDown += new KeyEventHandler(buttonKeyDown);
            textBox_Ratio.KeyDown += new KeyEventHandler(buttonKeyDown);
            label_Percent.KeyDown += new KeyEventHandler(buttonKeyDown);
        }

        private void buttonKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Escape:
                    button_Cancel_Click(this, EventArgs.Empty);
                    break;
            }                
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Restoring this state at the end undoes the clip region and anti-aliasing set below.
            System.Drawing.Drawing2D.GraphicsState gs = e.Graphics.Save();
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

            Rectangle drawRect = m_LedBounds;
            // For a defined mode, a red ellipse fills m_LedBounds and sample text is centred in
            // m_TextBounds; in mode 0 both rectangles are equal, so the text lies over the
            // ellipse. Any other value, such as 5 from GetUniqueMode, shows the not-unique message
            // instead.
            if (Enum.IsDefined(typeof(MultiStateLayoutConstants), m_Mode))
            {
                e.Graphics.FillEllipse(Brushes.Red, drawRect);

                StringFormat style = new StringFormat(StringFormatFlags.FitBlackBox);
                style.Alignment = StringAlignment.Center;
                style.LineAlignment = StringAlignment.Center;
                style.Trimming = StringTrimming.None;
                // The clip keeps the sample text out of the LED part of the preview.
                e.Graphics.SetClip(m_TextBounds);
                drawRect = m_TextBounds;
                e.Graphics.DrawString("xxx", SystemFonts.DefaultFont, Brushes.Black, m_TextBounds, style);
                style.Dispose();
            }
            else
            {
                // The message uses the whole preview area; for such modes CalculateBounds' default
                // case sets both rectangles to this same area.
                drawRect = GetPreviewRect();
                StringFormat style = new StringFormat(StringFormatFlags.FitBlackBox);
                style.Alignment = StringAlignment.Center;
                style.LineAlignment = StringAlignment.Center;
                style.Trimming = StringTrimming.None;
                e.Graphics.SetClip(drawRect);
                e.Graphics.DrawString(Resources.MULTISTATEDISPLAY_MODENOTUNIQUE, SystemFonts.DefaultFont, Brushes.Black, drawRect, style);
                style.Dispose();
            }

            e.Graphics.Restore(gs);
        }

        /// <summary>
        /// The text box always shows the text share, but in modes 1 and 4 the slider shows 100
        /// minus it; for example, a ratio of 30 in mode 1 puts the slider at 70 and the text box at
        /// 30. The slider spans 0..100, so the argument must lie in that range.
        /// </summary>
        private void UpdateRatio(int textToLedRatio)
        {
            textBox_Ratio.Enabled = true;
            trackBar_Ratio.Enabled = true;

            switch (m_Mode)
            {
                // Full size has no split, so the value is shown but both controls are disabled.
                case 0:
                    trackBar_Ratio.Value = textToLedRatio;
                    textBox_Ratio.Text = textToLedRatio.ToString();
                    trackBar_Ratio.Enabled = false;
                    textBox_Ratio.Enabled = false;
                    break;
                case 1: //led left resp. text right
                case 4:  //led bottom resp. text top
                    trackBar_Ratio.Value = 100 - textToLedRatio;
                    textBox_Ratio.Text = textToLedRatio.ToString();
                    break;
                case 2: //led right resp. text left
                case 3:  //led top resp. text bottom
                    trackBar_Ratio.Value = textToLedRatio;
                    textBox_Ratio.Text = textToLedRatio.ToString();
                    break;
                default:
                    trackBar_Ratio.Value = textToLedRatio;
                    textBox_Ratio.Text = textToLedRatio.ToString();
                    break;
            }

        }


        /// <summary>
        /// Returns the mode shared by all selected objects, or 5 as soon as one differs. For
        /// example, modes [2, 2, 3] give 2 until index 2, then 5, and the loop stops. In
        /// single-object editing it returns 5, but Load does not call it in that case.
        /// </summary>
        private Int32 GetUniqueMode()
        {
            Int32 retVal = 5;
            bool isUnique = true;
            if (m_Context != null)
            {
                // Every array element is expected to be a MultiStateGlobalSettings.
                MultiStateGlobalSettings globalSettings = ((object[])m_Context.Instance)[0] as MultiStateGlobalSettings;
                retVal = (Int32)globalSettings.Layout.Mode;
                for (int i = 0; i < ((object[])m_Context.Instance).Length && isUnique != false; i++)
                {
                    globalSettings = ((object[])m_Context.Instance)[i] as MultiStateGlobalSettings;
                    if ((Int32)globalSettings.Layout.Mode != retVal)
                    {
                        isUnique = false;
                        retVal = 5;
                    }
                }
            }

            return retVal;
        }


        /// <summary>
        /// Works like GetUniqueMode for the text share, with -1 as the marker for differing ratios,
        /// a value outside the 0..100 range the editor accepts.
        /// </summary>
        private Int32 GetUniqueRatio()
        {
            Int32 retVal = -1;
            bool isUnique = true;
            if (m_Context != null)
            {
                MultiStateGlobalSettings globalSettings = ((object[])m_Context.Instance)[0] as MultiStateGlobalSettings;
                retVal = globalSettings.Layout.PercentualTextToLedRatio;
                for (int i = 0; i < ((object[])m_Context.Instance).Length && isUnique != false; i++)
                {
                    globalSettings = ((object[])m_Context.Instance)[i] as MultiStateGlobalSettings;
                    if (globalSettings.Layout.PercentualTextToLedRatio != retVal)
                    {
                        isUnique = false;
                        retVal = -1;
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Modes 1 and 2 get a horizontal slider under the preview, and modes 3 and 4 a vertical
        /// one at the left edge, sized 45x110. Mode 0 hides the ratio controls. Any other mode
        /// leaves them as they are.
        /// </summary>
        private void PositionTrackBar()
        {
            if (m_Mode == 1 || m_Mode == 2)
            {
                trackBar_Ratio.Orientation = Orientation.Horizontal;
                trackBar_Ratio.Location = new Point(3, 80);
                // The width reaches to 5 px before the button column; with button_LedBottom.Left
                // at 118 and the slider Left at 3, the width is 110.
                trackBar_Ratio.Size = new Size(button_LedBottom.Left - trackBar_Ratio.Left - 5, 45);
                ShowRatioControls(true);
            }
            else if (m_Mode == 4 || m_Mode == 3)
            {
                trackBar_Ratio.Orientation = Orientation.Vertical;
                trackBar_Ratio.Location = new Point(3, 3);
                trackBar_Ratio.Size = new Size(45, 110);
                ShowRatioControls(true);
            }
            else if (m_Mode == 0)
                ShowRatioControls(false);
        }

        private void ShowRatioControls(bool show)
        {
            trackBar_Ratio.Visible = show;
            textBox_Ratio.Visible = show;
            label_Percent.Visible = show;
            label_Ratio.Visible = show;
        }

        #region Preview Rectangles

        /// <summary>
        /// Places the preview above a horizontal slider or to the right of a vertical one. When the
        /// slider is hidden, it fills the space left of the buttons and above OK. Example: a
        /// vertical slider at (3,3) sized 45x110 gives X 53, Y 13, width 118-53-5 = 60 and height
        /// 90.
        /// </summary>
        private Rectangle GetPreviewRect()
        {
            Rectangle bounds = new Rectangle();
            if (trackBar_Ratio.Visible == true)
            {
                if (trackBar_Ratio.Orientation == Orientation.Horizontal)
                {
                    bounds.Y = Bounds.Top + 5;
                    bounds.X = trackBar_Ratio.Left + 10;
                    bounds.Width = trackBar_Ratio.Width - 20;
                    bounds.Height = trackBar_Ratio.Top - bounds.Y - 5;
                }
                else
                {
                    bounds.Y = trackBar_Ratio.Top + 10;
                    bounds.X = trackBar_Ratio.Right + 5;
                    bounds.Width = button_LedBottom.Left - bounds.X - 5;
                    bounds.Height = trackBar_Ratio.Height - 20;
                }
            }
            else
            {
                bounds.Location = new Point(Bounds.X + 5, Bounds.Y + 5);
                bounds.Height = button_OK.Top - bounds.Top -5;
                bounds.Width = button_LedRight.Left - bounds.Left - 5;
            }

            return bounds;
        }

        /// <summary>
        /// Reads the text share back from the slider and undoes UpdateRatio's inversion in modes 1
        /// and 4, so slider 70 in mode 4 gives 30. In multi-selection with the slider disabled and
        /// a defined mode, it returns 70 for the preview.
        /// </summary>
        private Int32 PercentualTextToLedRatio
        {
            get
            {
                Int32 percentualTextLedRatio = 0;

                if (m_Context != null && trackBar_Ratio.Enabled == false && Enum.IsDefined(typeof(MultiStateLayoutConstants), m_Mode))
                    percentualTextLedRatio = 70;
                else
                {
                    switch (m_Mode)
                    {
                        case 1:
                        case 4:  //led bottom
                            percentualTextLedRatio = 100 - trackBar_Ratio.Value;
                            break;

                        case 2:
                        case 3:  //led top
                            percentualTextLedRatio = trackBar_Ratio.Value;
                            break;
                        default:
                            percentualTextLedRatio = trackBar_Ratio.Value;
                            break;
                    }
                }

                return percentualTextLedRatio;
            }
        }

        /// <summary>
        /// Splits the preview area by the text share. Integer division truncates, and the second
        /// part takes the remainder, so the two parts fill the area exactly. Example in mode 2:
        /// width 90 and ratio 30 give text width 27 and an LED of width 63 starting at X+27. In
        /// mode 1, the LED gets 90*70/100 = 63 and the text 27.
        /// </summary>
        private void CalculateBounds()
        {
            Rectangle outerBounds = GetPreviewRect();
            Int32 ratio = this.PercentualTextToLedRatio;

            switch (m_Mode)
            {
                case 0:
                    m_TextBounds = m_LedBounds = outerBounds;
                    break;
                case 4:  //led bottom
                    m_TextBounds = new Rectangle(outerBounds.Location, new Size(outerBounds.Width, outerBounds.Height * ratio / 100));
                    m_LedBounds.X = m_TextBounds.X;
                    m_LedBounds.Y = m_TextBounds.Bottom;
                    m_LedBounds.Width = outerBounds.Width;
                    m_LedBounds.Height = outerBounds.Height - m_TextBounds.Height;
                    break;
                case 1: //led left
                    m_LedBounds = new Rectangle(outerBounds.Location, new Size(outerBounds.Width * (100 - ratio) / 100, outerBounds.Height));
                    m_TextBounds.X = m_LedBounds.Right;
                    m_TextBounds.Y = m_LedBounds.Y;
                    m_TextBounds.Width = outerBounds.Width - m_LedBounds.Width;
                    m_TextBounds.Height = outerBounds.Height;
                    break;
                case 2: //led right
                    m_TextBounds = new Rectangle(outerBounds.Location, new Size(outerBounds.Width * ratio / 100, outerBounds.Height));
                    m_LedBounds.X = m_TextBounds.Right;
                    m_LedBounds.Y = m_TextBounds.Y;
                    m_LedBounds.Width = outerBounds.Width - m_TextBounds.Width;
                    m_LedBounds.Height = outerBounds.Height;
                    break;
                case 3:  //led top
                    m_LedBounds = new Rectangle(outerBounds.Location, new Size(outerBounds.Width, outerBounds.Height * (100 - ratio) / 100));
                    m_TextBounds.X = m_LedBounds.X;
                    m_TextBounds.Y = m_LedBounds.Bottom;
                    m_TextBounds.Width = outerBounds.Width;
                    m_TextBounds.Height = outerBounds.Height - m_LedBounds.Height;
                    break;
                default:
                    m_TextBounds = m_LedBounds = outerBounds;
                    break;
            }
            // Triggers OnPaint with the new rectangles.
            Invalidate();
        }
        #endregion


        /// <summary>
        /// Mode and ratio are loaded before ValueChanged is attached, so UpdateRatio's slider
        /// writes here do not run trackBar_Ratio_ValueChanged.
        /// </summary>
        private void MultiStateDisplayLayoutControl_Load(object sender, EventArgs e)
        {
            if (m_Context != null)
            {
                m_Mode = GetUniqueMode();
                Int32 ratio = GetUniqueRatio();
                // If the ratios differ, the slider is disabled and the text box left empty; OK
                // then fails TryParse and keeps each object's own ratio.
                if (ratio != -1)
                    UpdateRatio(ratio);
                else
                {
                    trackBar_Ratio.Enabled = false;
                    textBox_Ratio.Text = "";
                }
                
            }
            else
            {
                m_Mode = (Int32)m_LayoutSettings.Mode;
                UpdateRatio(m_LayoutSettings.PercentualTextToLedRatio);
            }
            
            // Must precede CalculateBounds, because GetPreviewRect reads the slider's visibility,
            // orientation and position.
            PositionTrackBar();
            CalculateBounds();

            trackBar_Ratio.ValueChanged += new EventHandler(trackBar_Ratio_ValueChanged);
        }

        /// <summary>
        /// base.OnKeyDown raises KeyDown, so KeyHandler runs before these OK and Cancel calls.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            switch(e.KeyCode)
            {
                case Keys.Return:   //OK
                    button_OK_Click(this, EventArgs.Empty);
                    break;
                case Keys.Escape:  //Cancel
                    button_Cancel_Click(this, EventArgs.Empty);
                    break;
            }
        }

        #region Events of Textbox and Trackbar

        /// <summary>
        /// Validates textbox input
        /// </summary>
        private void On_textbox_Ratio_Validating(object sender, CancelEventArgs e)
        {
            // Convert.ToInt32 throws on empty or non-numeric text and on values too large for
            // Int32; the catch shows that message and cancels, just as an out-of-range number
            // does.
            try
            {
                Int32 val = System.Convert.ToInt32(textBox_Ratio.Text);
                if (val >= 0 && val <= 100)
                {
                    m_ErrorProvider.SetError((Control)sender, "");
                    // Also sets the slider for the current mode, e.g. 25 in mode 4 moves it to 75.
                    UpdateRatio(val);
                }
                else
                {
                    m_ErrorProvider.SetError((Control)sender, Resources.MULTISTATEDISPLAY_OUTOFRANGE);
                    // Cancelling makes ValidateChildren return false, and TextChanged then puts
                    // focus back on the text box.
                    e.Cancel = true;
                }
            }
            catch (Exception ex)
            {
                m_ErrorProvider.SetError((Control)sender, ex.Message);
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Validates on every text change, since automatic validation is disabled for this control.
        /// </summary>
        private void textBox_Ratio_TextChanged(object sender, EventArgs e)
        {
            if (this.ValidateChildren() == false)
                ((Control)sender).Focus();
        }

        private void trackBar_Ratio_ValueChanged(object sender, EventArgs e)
        {
            // Keeps the text box on the text share; in mode 1, slider 60 shows "40".
            textBox_Ratio.Text = PercentualTextToLedRatio.ToString();
            CalculateBounds();
        }
        #endregion

        #region Events of Buttons

        #region OK_Button
        /// <summary>
        /// In multi-selection, a mode is written only if it is defined, so the not-unique value 5
        /// leaves every object's mode as it was, and a ratio only if the text parses. Single-object
        /// editing writes the mode and the slider-derived ratio directly.
        /// </summary>
        private void button_OK_Click(object sender, EventArgs e)
        {
            if (m_Context != null)
            {
                // The foreach casts each element, so every element must be a
                // MultiStateGlobalSettings or the cast throws.
                foreach (MultiStateGlobalSettings globalSetting in (object[])m_Context.Instance)
                {
                    if (Enum.IsDefined(typeof(MultiStateLayoutConstants), m_Mode))
                        globalSetting.Layout.Mode = (MultiStateLayoutConstants)m_Mode;

                    Int32 ratio;
                    if (Int32.TryParse(textBox_Ratio.Text, out ratio))
                        globalSetting.Layout.PercentualTextToLedRatio = ratio;


                }
            }
            else
            {
                m_LayoutSettings.Mode = (MultiStateLayoutConstants)m_Mode;
                m_LayoutSettings.PercentualTextToLedRatio = PercentualTextToLedRatio;
            }
            // Removing a newly created delegate works because delegates compare equal by target
            // and method; this detaches the handler attached in Load.
            trackBar_Ratio.ValueChanged -= new EventHandler(trackBar_Ratio_ValueChanged);
            Service.CloseDropDown();
        }

        /// <summary>
        /// Return on the slider confirms like OK; the designer wires this handler to KeyDown.
        /// </summary>
        private void trackBar_Ratio_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                button_OK_Click(sender, EventArgs.Empty);
            }
        }
        #endregion

        #region Cancel_Button
        /// <summary>
        /// No settings object is written, since edits exist only in the controls and fields until
        /// OK.
        /// </summary>
        private void button_Cancel_Click(object sender, EventArgs e)
        {         
            SelectedValue = null;
            trackBar_Ratio.ValueChanged -= new EventHandler(trackBar_Ratio_ValueChanged);
            Service.CloseDropDown();
        }
        #endregion

        #region Orientation Button
        /// <summary>
        /// Sets the mode, places the slider and reapplies the current text share under the new
        /// mode, then recomputes the preview. Example: text 30, switching from mode 2 to 1 moves
        /// the slider from 30 to 70. ValueChanged then recomputes the text as 30.
        /// </summary>
        private void button_LEDLeft_Click(object sender, EventArgs e)
        {
            m_Mode = 1;  //Ledleft
            PositionTrackBar();
            Int32 val;
            if (Int32.TryParse(textBox_Ratio.Text, out val))
                UpdateRatio(val);
            CalculateBounds();
        }

        /// <summary>
        /// Same sequence as the LED-left button, for mode 2, where the slider equals the text
        /// share.
        /// </summary>
        private void button_LedRight_Click(object sender, EventArgs e)
        {
            m_Mode = 2;  //Ledright
            PositionTrackBar();
            Int32 val;
            if (Int32.TryParse(textBox_Ratio.Text, out val))
                UpdateRatio(val);
            CalculateBounds();
        }

        /// <summary>
        /// Same sequence for mode 3, with a vertical slider that equals the text share.
        /// </summary>
        private void button_LedTop_Click(object sender, EventArgs e)
        {
            m_Mode = 3;  //Ledtop
            PositionTrackBar();
            Int32 val;
            if (Int32.TryParse(textBox_Ratio.Text, out val))
                UpdateRatio(val);       
            CalculateBounds();
        }

        /// <summary>
        /// Same sequence for mode 4, with a vertical slider that holds 100 minus the text share.
        /// </summary>
        private void button_LedBottom_Click(object sender, EventArgs e)
        {
            m_Mode = 4;  //Ledbottom
            PositionTrackBar();
            Int32 val;
            if (Int32.TryParse(textBox_Ratio.Text, out val))
                UpdateRatio(val);    
            CalculateBounds();
        }
        #endregion

        private void button_FullSize_Click(object sender, EventArgs e)
        {
            m_Mode = 0;
            // PositionTrackBar is not called; this hides the same controls that mode 0 hides
            // there. The text share is re-applied, so the slider no longer holds an inverted value.
            ShowRatioControls(false);
            Int32 val;
            if (Int32.TryParse(textBox_Ratio.Text, out val))
                UpdateRatio(val);
            // In mode 0 both rectangles take the whole preview area, which is now the larger area
            // left of the buttons because the slider is hidden.
            CalculateBounds();
        }


        #endregion

        #region IDropDownEditorControl Member

        /// <summary>
        /// Used by OK, Cancel and KeyHandler to close the drop-down; the constructor sets it to the
        /// edSvc argument.
        /// </summary>
        public IWindowsFormsEditorService Service
        {
            get { return m_Service; }
            set { m_Service = value; }
        }

        public object SelectedValue
        {
            get { return m_SelectedValue; }
            set { m_SelectedValue = value; }
        }

        public object BackupValue
        {
            get { return m_BackupValue; }
            set { m_BackupValue = value; }
        }

        /// <summary>
        /// Arrow keys count as input keys, so they reach the key events instead of moving focus
        /// between controls.
        /// </summary>
        protected override bool IsInputKey(Keys keyData)
        {
            switch (keyData)
            {
                case Keys.Left:
                case Keys.Up:
                case Keys.Right:
                case Keys.Down:
                    return true;
                default:
                    return base.IsInputKey(keyData);
            }
        }

        /// <summary>
        /// Return keeps the current selection by copying it into the backup, and Escape restores
        /// the backup. Neither changes the layout settings.
        /// </summary>
        public virtual void KeyHandler(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Return:
                    m_BackupValue = m_SelectedValue;
                    m_Service.CloseDropDown();
                    break;
                case Keys.Escape:
                    m_SelectedValue = m_BackupValue;
                    m_Service.CloseDropDown();
                    break;
            }
        }
        #endregion

        #region IParentWindow Member
        /// <summary>
        /// The IParentWindow members are implemented explicitly and forward to this control's own
        /// Capture, Cursor, Invalidate and Parent.
        /// </summary>
        bool IParentWindow.Capture
        {
            get
            {
                return this.Capture;
            }
            set
            {
                this.Capture = value;
            }
        }
        Cursor IParentWindow.Cursor
        {
            get
            {
                return this.Cursor;
            }
            set
            {
                this.Cursor = value;
            }
        }

        void IParentWindow.Invalidate(Rectangle rect)
        {
            this.Invalidate(rect);
        }

        Control IParentWindow.Parent
        {
            get
            {
                return this.Parent;
            }
        }
        #endregion
    }
}
