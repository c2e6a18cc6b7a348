namespace torneTec.Visualization.Instruments
{
    partial class MultiStateDisplayLayoutControl
    {
        /// <summary> 
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Komponenten-Designer generierter Code

        /// <summary> 
        /// Erforderliche Methode für die Designerunterstützung. 
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.button_LEDLeft = new System.Windows.Forms.Button();
            this.button_LedRight = new System.Windows.Forms.Button();
            this.button_LedTop = new System.Windows.Forms.Button();
            this.button_LedBottom = new System.Windows.Forms.Button();
            this.trackBar_Ratio = new System.Windows.Forms.TrackBar();
            this.button_OK = new System.Windows.Forms.Button();
            this.button_Cancel = new System.Windows.Forms.Button();
            this.button_FullSize = new System.Windows.Forms.Button();
            this.toolTipLedLeft = new System.Windows.Forms.ToolTip(this.components);
            this.toolTipLedRight = new System.Windows.Forms.ToolTip(this.components);
            this.toolTipLedTop = new System.Windows.Forms.ToolTip(this.components);
            this.toolTipLedBottom = new System.Windows.Forms.ToolTip(this.components);
            this.toolTipRatio = new System.Windows.Forms.ToolTip(this.components);
            this.toolTipFullsize = new System.Windows.Forms.ToolTip(this.components);
            this.label_Ratio = new System.Windows.Forms.Label();
            this.textBox_Ratio = new System.Windows.Forms.TextBox();
            this.label_Percent = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.trackBar_Ratio)).BeginInit();
            this.SuspendLayout();
            // 
            // button_LEDLeft
            // 
            this.button_LEDLeft.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.button_LEDLeft.Image = global::torneTec.Visualization.Instruments.Properties.Resources.LedLeftBitmap;
            this.button_LEDLeft.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.button_LEDLeft.Location = new System.Drawing.Point(118, 33);
            this.button_LEDLeft.Name = "button_LEDLeft";
            this.button_LEDLeft.Size = new System.Drawing.Size(27, 26);
            this.button_LEDLeft.TabIndex = 0;
            this.toolTipLedLeft.SetToolTip(this.button_LEDLeft, global::torneTec.Visualization.Instruments.Properties.Resources.MULTISTATEDISPLAY_TOOLTIP_LEDLEFT);
            this.button_LEDLeft.UseVisualStyleBackColor = true;
            this.button_LEDLeft.Click += new System.EventHandler(this.button_LEDLeft_Click);
            // 
            // button_LedRight
            // 
            this.button_LedRight.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.button_LedRight.Image = global::torneTec.Visualization.Instruments.Properties.Resources.LedRightBitmap;
            this.button_LedRight.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.button_LedRight.Location = new System.Drawing.Point(118, 65);
            this.button_LedRight.Name = "button_LedRight";
            this.button_LedRight.Size = new System.Drawing.Size(27, 26);
            this.button_LedRight.TabIndex = 1;
            this.toolTipLedRight.SetToolTip(this.button_LedRight, global::torneTec.Visualization.Instruments.Properties.Resources.MULTISTATEDISPLAY_TOOLTIP_LEDRIGHT);
            this.button_LedRight.UseVisualStyleBackColor = true;
            this.button_LedRight.Click += new System.EventHandler(this.button_LedRight_Click);
            // 
            // button_LedTop
            // 
            this.button_LedTop.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.button_LedTop.Image = global::torneTec.Visualization.Instruments.Properties.Resources.LedTopBitmap;
            this.button_LedTop.Location = new System.Drawing.Point(118, 97);
            this.button_LedTop.Name = "button_LedTop";
            this.button_LedTop.Size = new System.Drawing.Size(27, 26);
            this.button_LedTop.TabIndex = 2;
            this.toolTipLedTop.SetToolTip(this.button_LedTop, global::torneTec.Visualization.Instruments.Properties.Resources.MULTISTATEDISPLAY_TOOLTIP_LEDTOP);
            this.button_LedTop.UseVisualStyleBackColor = true;
            this.button_LedTop.Click += new System.EventHandler(this.button_LedTop_Click);
            // 
            // button_LedBottom
            // 
            this.button_LedBottom.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.button_LedBottom.Image = global::torneTec.Visualization.Instruments.Properties.Resources.LedBottomBitmap;
            this.button_LedBottom.Location = new System.Drawing.Point(118, 129);
            this.button_LedBottom.Name = "button_LedBottom";
            this.button_LedBottom.Size = new System.Drawing.Size(27, 26);
            this.button_LedBottom.TabIndex = 3;
            this.toolTipLedBottom.SetToolTip(this.button_LedBottom, global::torneTec.Visualization.Instruments.Properties.Resources.MULTISTATEDISPLAY_TOOLTIP_LEDBOTTOM);
            this.button_LedBottom.UseVisualStyleBackColor = true;
            this.button_LedBottom.Click += new System.EventHandler(this.button_LedBottom_Click);
            // 
            // trackBar_Ratio
            // 
            this.trackBar_Ratio.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.trackBar_Ratio.Enabled = false;
            this.trackBar_Ratio.LargeChange = 10;
            this.trackBar_Ratio.Location = new System.Drawing.Point(1, 82);
            this.trackBar_Ratio.Maximum = 100;
            this.trackBar_Ratio.Name = "trackBar_Ratio";
            this.trackBar_Ratio.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.trackBar_Ratio.Size = new System.Drawing.Size(111, 45);
            this.trackBar_Ratio.SmallChange = 5;
            this.trackBar_Ratio.TabIndex = 4;
            this.trackBar_Ratio.TickFrequency = 10;
            this.toolTipRatio.SetToolTip(this.trackBar_Ratio, global::torneTec.Visualization.Instruments.Properties.Resources.MULTISTATEDISPLAY_TOOLTIP_TEXTTOLEDRATIO);
            this.trackBar_Ratio.KeyDown += new System.Windows.Forms.KeyEventHandler(this.trackBar_Ratio_KeyDown);
            // 
            // button_OK
            // 
            this.button_OK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_OK.Location = new System.Drawing.Point(15, 160);
            this.button_OK.Name = "button_OK";
            this.button_OK.Size = new System.Drawing.Size(56, 20);
            this.button_OK.TabIndex = 5;
            this.button_OK.Text = "OK";
            this.button_OK.UseVisualStyleBackColor = true;
            this.button_OK.Click += new System.EventHandler(this.button_OK_Click);
            // 
            // button_Cancel
            // 
            this.button_Cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_Cancel.Location = new System.Drawing.Point(77, 160);
            this.button_Cancel.Name = "button_Cancel";
            this.button_Cancel.Size = new System.Drawing.Size(56, 20);
            this.button_Cancel.TabIndex = 6;
            this.button_Cancel.Text = "Cancel";
            this.button_Cancel.UseVisualStyleBackColor = true;
            this.button_Cancel.Click += new System.EventHandler(this.button_Cancel_Click);
            // 
            // button_FullSize
            // 
            this.button_FullSize.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.button_FullSize.Image = global::torneTec.Visualization.Instruments.Properties.Resources.FullsizeBitmap;
            this.button_FullSize.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.button_FullSize.Location = new System.Drawing.Point(118, 0);
            this.button_FullSize.Name = "button_FullSize";
            this.button_FullSize.Size = new System.Drawing.Size(27, 26);
            this.button_FullSize.TabIndex = 7;
            this.button_FullSize.TextImageRelation = System.Windows.Forms.TextImageRelation.TextBeforeImage;
            this.toolTipRatio.SetToolTip(this.button_FullSize, global::torneTec.Visualization.Instruments.Properties.Resources.MULTISTATEDISPLAY_TOOLTIP_FULLSIZE);
            this.button_FullSize.UseVisualStyleBackColor = true;
            this.button_FullSize.Click += new System.EventHandler(this.button_FullSize_Click);
            // 
            // label_Ratio
            // 
            this.label_Ratio.AutoSize = true;
            this.label_Ratio.Location = new System.Drawing.Point(0, 129);
            this.label_Ratio.Name = "label_Ratio";
            this.label_Ratio.Size = new System.Drawing.Size(55, 13);
            this.label_Ratio.TabIndex = 8;
            this.label_Ratio.Text = "Text : Led";
            // 
            // textBox_Ratio
            // 
            this.textBox_Ratio.AcceptsReturn = true;
            this.textBox_Ratio.Location = new System.Drawing.Point(61, 126);
            this.textBox_Ratio.Name = "textBox_Ratio";
            this.textBox_Ratio.Size = new System.Drawing.Size(30, 20);
            this.textBox_Ratio.TabIndex = 9;
            this.textBox_Ratio.TextChanged += new System.EventHandler(this.textBox_Ratio_TextChanged);
            this.textBox_Ratio.Validating += new System.ComponentModel.CancelEventHandler(this.On_textbox_Ratio_Validating);
            // 
            // label_Percent
            // 
            this.label_Percent.AutoSize = true;
            this.label_Percent.Location = new System.Drawing.Point(97, 130);
            this.label_Percent.Name = "label_Percent";
            this.label_Percent.Size = new System.Drawing.Size(15, 13);
            this.label_Percent.TabIndex = 10;
            this.label_Percent.Text = "%";
            // 
            // MultiStateDisplayLayoutControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label_Percent);
            this.Controls.Add(this.textBox_Ratio);
            this.Controls.Add(this.label_Ratio);
            this.Controls.Add(this.button_FullSize);
            this.Controls.Add(this.button_Cancel);
            this.Controls.Add(this.button_OK);
            this.Controls.Add(this.trackBar_Ratio);
            this.Controls.Add(this.button_LedBottom);
            this.Controls.Add(this.button_LedTop);
            this.Controls.Add(this.button_LedRight);
            this.Controls.Add(this.button_LEDLeft);
            this.Name = "MultiStateDisplayLayoutControl";
            this.Size = new System.Drawing.Size(148, 183);
            this.Load += new System.EventHandler(this.MultiStateDisplayLayoutControl_Load);
            ((System.ComponentModel.ISupportInitialize)(this.trackBar_Ratio)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button button_LEDLeft;
        private System.Windows.Forms.Button button_LedRight;
        private System.Windows.Forms.Button button_LedTop;
        private System.Windows.Forms.Button button_LedBottom;
        private System.Windows.Forms.TrackBar trackBar_Ratio;
        private System.Windows.Forms.Button button_OK;
        private System.Windows.Forms.Button button_Cancel;
        private System.Windows.Forms.Button button_FullSize;
        private System.Windows.Forms.ToolTip toolTipLedLeft;
        private System.Windows.Forms.ToolTip toolTipLedRight;
        private System.Windows.Forms.ToolTip toolTipLedTop;
        private System.Windows.Forms.ToolTip toolTipLedBottom;
        private System.Windows.Forms.ToolTip toolTipRatio;
        private System.Windows.Forms.ToolTip toolTipFullsize;
        private System.Windows.Forms.Label label_Ratio;
        private System.Windows.Forms.TextBox textBox_Ratio;
        private System.Windows.Forms.Label label_Percent;
    }
}
