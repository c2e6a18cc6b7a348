using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Runtime.InteropServices;

using torneTec.Common;
using torneTec.Common.CSharp.Design;
using torneTec.Visualization;
using torneTec.Visualization.Instruments;
using static torneTec.Common.Automation.STAInvoker;
using torneTec.Common.Automation;
using torneTec.Visualization.Automation;
using torneTec.Visualization.Instruments.MFCDeserialization;
using torneTec.Common.Automation.Enums;
using torneTec.Visualization.Automation.Internal;

namespace torneTec.Visualization.Instruments
{
    /// <summary>
    /// This class represents the configuration data of a multi-state displays picture
    /// and can be added to the state property of an instance
    /// of a <see cref="torneTec.Visualization.Instruments.MultiStateDisplayInstrument">multi-state displays instrument</see>.
    /// </summary>
    [Serializable]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(Automation.IViMultiStatePicture))]
    [TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public partial class MultiStatePicture : MultiStateDisplayElement, Automation.IViMultiStatePicture, IMultiStatePictureInternal
    {
        /// <summary>
        /// Automation calls can arrive on a thread other than the one owning this element; this
        /// invoker marshals each property access back to that thread before it touches the picture.
        /// </summary>
        private STAInvoker m_STAInvoker = new STAInvoker();

        #region Members

        /// <summary>
        /// The picture is created in the constructor and set to null by Dispose, so every
        /// member that dereferences it assumes the element has not been disposed.
        /// </summary>
        private Picture picture = null;
        /// <summary>
        /// Middle-middle is the default alignment for elements that were never loaded from a
        /// stream.
        /// </summary>
        private AlignmentConstants alignment = AlignmentConstants.vicMiddleMiddle;
        /// <summary>
        /// This is the stored flag only; the public Enabled getter also reports false whenever the
        /// display mode is not custom mode.
        /// </summary>
        private bool enabled = false;

        #endregion
        #region Lifecycle
        /// <summary>
        /// The picture is owned by the instrument rather than by this element, and UpdatePathInfo
        /// has to repeat this assignment once the instrument changes.
        /// </summary>
        public MultiStatePicture(MultiStateIntervalBase owner)
            : base(owner)
        {
            // init picture object
            picture = new Picture();
            picture.Owner = this.Instrument;
        }
        #endregion
        #region Serialization
        /// <summary>
        /// [Supported by the framework; see Common Language Runtime documentation.]
        /// </summary>
        ///
        protected MultiStatePicture(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
            // Version 3 is the only version written now; an unknown version leaves alignment at
            // its default and the picture as null.
            int version = info.GetInt32("MultiStatePictureVersion");
            switch (version)
            {
                // Version 1 stored the picture fields one by one, so the picture is rebuilt from
                // them here.
                case 1:
                    this.alignment = (AlignmentConstants)info.GetValue("Alignment", typeof(AlignmentConstants));
                    this.picture = new Picture();
                    this.picture.PicturePath = info.GetString("Path");
                    this.picture.Style = (PictureStyleConstants)info.GetValue("PictureStyle", typeof(PictureStyleConstants));
                    this.enabled = info.GetBoolean("PictureEnabled");
                    this.picture.Visible = this.enabled;
                    break;
                // Version 2 had no enabled flag, so pictures loaded from it are treated as
                // enabled.
                case 2:
                    this.alignment = (AlignmentConstants)info.GetValue("Alignment", typeof(AlignmentConstants));
                    // The cast with "as" yields null if the stored object is not a Picture; the
                    // null check after the switch covers that case.
                    this.picture = info.GetValue("Picture", typeof(Picture)) as Picture;
                    this.enabled = true;
                    break;
                case 3:
                    this.alignment = (AlignmentConstants)info.GetValue("Alignment", typeof(AlignmentConstants));
                    this.picture = info.GetValue("Picture", typeof(Picture)) as Picture;
                    this.enabled = info.GetBoolean("PictureEnabled");
                    break;
                default: break;
            }
            // Every loaded picture starts out hidden, even one that version 1 set visible a few
            // lines above; OnActiveStateChanged makes it visible again when its interval becomes
            // active.
            if (this.picture != null)
            {
                this.picture.Visible = false;
            }
        }

        /// <summary>
        /// [Supported by the framework; see Common Language Runtime documentation.]
        /// </summary>
        ///
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            base.GetObjectData(info, context);
            // Raise this number and add a matching case to the deserialization constructor
            // whenever the set of stored fields changes, or older files will stop loading.
            info.AddValue("MultiStatePictureVersion", 3);
            info.AddValue("Picture", this.picture, typeof(Picture));
            info.AddValue("Alignment", this.alignment, typeof(AlignmentConstants));
            info.AddValue("PictureEnabled", this.enabled, typeof(bool));
        }
        #endregion
        #region Internals
        /// <summary>
        /// Initializes the picture object with the data from the schematic element.
        /// </summary>
        internal void InitializeFromReader(MFCDeserialization.PictureReader pictureReader)
        {
            // When the reader is null, the element keeps its current settings and is not treated
            // as an error.
            if (pictureReader != null)
            {
                // The reader's visibility is copied into the enabled flag only, and the picture's
                // own Visible value stays unchanged.
                this.enabled = pictureReader.Visible;
                this.picture.InitializeFromReader(pictureReader);
                // The extent is set after the reader data has been applied, so it uses the
                // element's current bounds and not any size stored in the reader.
                this.picture.SetExtent(this.OperatingElementBounds);
            }
        }
        #endregion
        #region Overrides
        protected override void Dispose(bool disposing)
        {
            // Because the picture is set to null after disposal, a second call to Dispose does
            // nothing; any later call to Path or Style would then fail with a null
            // dereference.
            base.Dispose(disposing);
            if (this.picture != null)
            {
                this.picture.Dispose();
                this.picture = null;
            }
        }
        #endregion
        #region Methods
        /// <summary>
        /// collect the properties and return them as string
        /// </summary>
        internal string GetPropertiesAsString()
        {
            // The format is "enabled,path,style,alignment", for example "1,pic.bmp,2,4".
            string str = this.enabled ? "1" : "0";
            // The path is converted relative to the working root of the owner three levels up
            // before saving, so that a saved file can be moved along with that root.
            str += "," + PathConversionHelper.GetPathForSaving(this.Owner.Owner.Owner.WorkingRoot, this.picture.PicturePath);
            str += "," + Convert.ToInt32(this.picture.Style);
            str += "," + Convert.ToInt32(this.alignment);
            return str;
        }

        /// <summary>
        /// set the properties from string array
        /// </summary>
        internal bool SetPropertiesAsString(string[] tokens)
        {
            bool result = false;
            try
            {
                // Any bad token, or an array with fewer than four tokens, ends the method with a
                // false return. Setters that ran before the bad token keep their new values, so a
                // failed call can leave the element partly changed.
                this.Enabled = Convert.ToBoolean(Convert.ToInt32(tokens[0]));
                this.Path = tokens[1];
                this.Style = (PictureStyleConstants)Convert.ToInt32(tokens[2]);
                this.Alignment = (AlignmentConstants)Convert.ToInt32(tokens[3]);
                result = true;
            }
            catch { }

            return result;
        }

        /// <summary>
        /// Updates the file path information for current operating element. Should be called
        /// after the PropertyName property was set on a displays view port.
        /// </summary>
        internal void UpdatePathInfo()
        {
            // This assignment re-binds the picture to the current instrument so that relative
            // picture paths resolve against the right location.
            this.picture.Owner = this.Instrument;
        }

        /// <summary>
        /// In addition the base behavior changes the visibility property of the underlying picture object depending on the active state of the display interval.
        /// </summary>
        internal override void OnActiveStateChanged(object sender, EventArgs e)
        {
            base.OnActiveStateChanged(sender, e);
            // Only the picture of the active interval is visible; the base handler runs first so
            // that IsActive already holds the new state here.
            this.picture.Visible = this.IsActive;
        }

        /// <summary>
        /// Draws the picture depending on the picture style and picture alignment setting.
        /// </summary>
        internal void Draw(PaintEventArgs e)
        {
            if (this.CanDrawPicture)
            {
                Rectangle elementBounds = this.OpElt.Bounds;
                switch (this.Style)
                {
                    case PictureStyleConstants.vicStylePopUp:
                        {
                            // In pop-up style the picture keeps its natural size and is placed
                            // according to the alignment, then clipped to the element bounds, so a
                            // picture larger than the element shows only the part inside it.
                            Rectangle pictureBounds = CalculateBoundsForPicture(this.picture.Image.Size);
                            Rectangle extent = (Rectangle.Intersect(this.OpElt.Bounds, pictureBounds));
                            picture.SetExtent(extent);
                            // When the variable has no value, the picture is still drawn but
                            // greyed, so the display never goes blank.
                            if (this.OpElt.VariableManagerHasNoValue)
                            {
                                picture.DrawGray(e);
                            }
                            else
                            {
                                this.picture.Draw(e);
                            }
                            break;
                        }
                    case PictureStyleConstants.vicStyleStretch:
                    case PictureStyleConstants.vicStyleTile:
                    case PictureStyleConstants.vicStyleCenter:
                        {
                            // The other styles fill the whole element, so the alignment has no
                            // effect here.
                            this.picture.SetExtent(elementBounds);
                            if (this.OpElt.VariableManagerHasNoValue)
                            {
                                picture.DrawGray(e);
                            }
                            else
                            {
                                this.picture.Draw(e);
                            }
                            break;
                        }
                    default:
                        break;
                }
            }
        }
        #endregion
        #region Internal properties

        /// <summary>
        /// Indicates if the picture can be drawn.
        /// </summary>
        private bool CanDrawPicture
        {
            get
            {
                bool retVal = false;
                // The OpElt null check runs first, so a missing OpElt returns false. The cast
                // assumes the owner is an InstrumentCore.
                if (this.OpElt != null && this.Enabled && this.picture != null && ((torneTec.Visualization.Layouter.InstrumentCore)this.OpElt.Owner).IsActive && this.OpElt.VariableManager.Enabled && this.picture.Image != null)
                {
                    retVal = true;
                }
                return retVal;
            }
        }
        #endregion
        #region Private
        /// <summary>
        /// Helper to set the location of the picture
        /// </summary>
        private Rectangle CalculateBoundsForPicture(Size imageSize)
        {
            Rectangle location = Rectangle.Empty;
            if (this.OpElt != null)
            {
                Rectangle operatingElementBounds = this.OpElt.Bounds;
                // Integer division rounds toward zero, so centering goes to the left or top by one
                // pixel when the sizes differ by an odd number. For example, a 100-pixel-high
                // element and a 31-pixel-high image give a Y offset of (100-31)/2 = 34. An image
                // larger than the element gives a negative offset, which moves it up or left
                // beyond the element's bounds.
                location.Width = imageSize.Width;
                location.Height = imageSize.Height;
                // An alignment value that is not listed leaves the location at 0,0 with the image
                // size.
                switch (this.alignment)
                {
                    case AlignmentConstants.vicLeftTop:
                        location.Y = operatingElementBounds.Y;
                        location.X = operatingElementBounds.X;
                        break;
                    case AlignmentConstants.vicLeftMiddle:
                        location.Y = operatingElementBounds.Top + (operatingElementBounds.Height - imageSize.Height) / 2;
                        location.X = operatingElementBounds.Left;
                        break;
                    case AlignmentConstants.vicLeftBottom:
                        location.Y = operatingElementBounds.Bottom - imageSize.Height;
                        location.X = operatingElementBounds.X;
                        break;
                    case AlignmentConstants.vicMiddleTop:
                        location.Y = operatingElementBounds.Top;
                        location.X = operatingElementBounds.Left + (operatingElementBounds.Width - imageSize.Width) / 2;
                        break;
                    case AlignmentConstants.vicMiddleMiddle:
                        location.Y = operatingElementBounds.Top + (operatingElementBounds.Height - imageSize.Height) / 2;
                        location.X = operatingElementBounds.Left + (operatingElementBounds.Width - imageSize.Width) / 2;
                        break;
                    case AlignmentConstants.vicMiddleBottom:
                        location.Y = operatingElementBounds.Bottom - imageSize.Height;
                        location.X = operatingElementBounds.Left + (operatingElementBounds.Width - imageSize.Width) / 2;
                        break;

                    case AlignmentConstants.vicRightTop:
                        location.Y = operatingElementBounds.Top;
                        location.X = operatingElementBounds.Right - imageSize.Width;
                        break;
                    case AlignmentConstants.vicRightMiddle:
                        location.Y = operatingElementBounds.Top + (operatingElementBounds.Height - imageSize.Height) / 2;
                        location.X = operatingElementBounds.Right - imageSize.Width;
                        break;
                    case AlignmentConstants.vicRightBottom:
                        location.Y = operatingElementBounds.Bottom - imageSize.Height;
                        location.X = operatingElementBounds.Right - imageSize.Width;
                        break;
                }
            }
            return location;
        }


        /// <summary>
        /// Gets the bounds of the operating element.
        /// </summary>
        private Rectangle OperatingElementBounds
        {
            get
            {
                // Without an operating element the result is an empty rectangle, which gives the
                // picture a zero extent.
                Rectangle operatingElementBounds = Rectangle.Empty;
                
                if (this.OpElt != null)
                    operatingElementBounds = this.OpElt.Bounds;

                return operatingElementBounds;
            }
        }
       
      
        /// <summary>
        /// Invalidates the area which is occupied by this object.
        /// </summary>
        private void Invalidate()
        {
            if (this.OpElt != null)
            {
                Invalidate(this.OpElt.Bounds);
            }
        }
        #endregion
    }
}
