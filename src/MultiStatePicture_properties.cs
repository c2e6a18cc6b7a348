/*
 * Exposes a multi-state interval's picture settings through three layers: COM automation
 * properties, the IMultiStatePictureInternal properties and the public property-grid properties.
 * An automation call first goes through m_STAInvoker when an invoke is required. It is then
 * checked against Owner.IsValid and passed to the internal interface, which forwards to the public
 * property where the real work is done. Path, Style and Embedded are stored on the shared picture
 * object, while Alignment and Enabled are fields of this class. The setters keep the picture's
 * extent in line with the operating element bounds and raise property-change notifications.
 * DependencyMaster and DependencyBinding attributes with matching identifiers tie Path, Style and
 * Alignment to Enabled, and tie Alignment to Style being pop-up.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Runtime.InteropServices;

using torneTec.Common.CSharp.Design;
using torneTec.Visualization;
using torneTec.Visualization.Instruments;
using torneTec.Common.Automation;
using System.Drawing.Design;
using torneTec.Visualization.PropertyGrid;

using static torneTec.Common.Automation.STAInvoker;
using torneTec.Visualization.Instruments.MFCDeserialization;
using torneTec.Common.Automation.Enums;
using torneTec.Visualization.Automation;
using torneTec.Visualization.Automation.Internal;

namespace torneTec.Visualization.Instruments
{
    public partial class MultiStatePicture
    {
        #region Automation IViMultiStatePicture

        /// <summary>
        /// Automation entry point for Path. Each automation property in this region (Path, Style,
        /// Alignment, Enabled, Embedded) uses the same three steps: hand off through the invoker
        /// when required, check the owner, then forward to the internal interface.
        /// </summary>
        string Automation.IViMultiStatePicture.Path
        {
            get
            {
                #region STAInvoker
                // When the invoker reports that an invoke is required, the work is wrapped in a
                // delegate and given to m_STAInvoker.Call. The delegate re-enters this same
                // property, so the flag and validity check below run only through that re-entered
                // call.
                if (m_STAInvoker.InvokeRequired)
                {
                    STACallWrapper<string> del = delegate()
                    {
                        return ((Automation.IViMultiStatePicture)this).Path;
                    };
                    return m_STAInvoker.Call<string>(del);
                }
                // The AutomationFlag is created before the body runs and is disposed by the using
                // block when the body leaves, including when the COMException below is thrown.
                using (new AutomationFlag(true))
                #endregion STAInvoker
                {
                    // Every automation get and set checks the owner first. An invalid owner turns
                    // the access into a COMException before the picture is touched.
                    if (this.Owner.IsValid)
                    {
                        // The cast goes to the internal interface, which forwards to the public
                        // Path property. All three layers therefore share the same getter.
                        return ((IMultiStatePictureInternal)this).Path;
                    }
                    else
                    {
                        // The same message is used by every automation accessor in this region, so
                        // the exception alone does not show which property was accessed.
                        throw new COMException("Object is invalid.");
                    }
                }
            }
            set
            {
                #region STAInvoker
                if (m_STAInvoker.InvokeRequired)
                {
                    STACallWrapperVoid<string> del = delegate(string val)
                    {
                        ((Automation.IViMultiStatePicture)this).Path = val;
                    };
                    // The value is passed to Call together with the delegate. The delegate
                    // receives it as val and assigns it back through this same automation
                    // property.
                    m_STAInvoker.Call<string>(del, value);
                    // The return ends the setter after the hand-off, so the value is not applied a
                    // second time on this path.
                    return;
                }
                // Same scope as in the getter: the flag covers only the validity check and the
                // forwarded assignment.
                using (new AutomationFlag(true))
                #endregion STAInvoker
                {
                    if (this.Owner.IsValid)
                    {
                        ((IMultiStatePictureInternal)this).Path = value;
                    }
                    else
                    {
                        throw new COMException("Object is invalid.");
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern as Path. The value ends up in the public Style setter, which refreshes the
        /// extent and notifies even when the style is unchanged.
        /// </summary>
        PictureStyleConstants Automation.IViMultiStatePicture.Style
        {
            get
            {
                #region STAInvoker
                if (m_STAInvoker.InvokeRequired)
                {
                    STACallWrapper<PictureStyleConstants> del = delegate()
                    {
                        return ((Automation.IViMultiStatePicture)this).Style;
                    };
                    return m_STAInvoker.Call<PictureStyleConstants>(del);
                }
                using (new AutomationFlag(true))
                #endregion STAInvoker
                {
                    if (this.Owner.IsValid)
                    {
                        return ((IMultiStatePictureInternal)this).Style;
                    }
                    else
                    {
                        throw new COMException("Object is invalid.");
                    }
                }
            }

            set
            {
                #region STAInvoker
                if (m_STAInvoker.InvokeRequired)
                {
                    STACallWrapperVoid<PictureStyleConstants> del = delegate(PictureStyleConstants val)
                    {
                        ((Automation.IViMultiStatePicture)this).Style = val;
                    };
                    m_STAInvoker.Call<PictureStyleConstants>(del, value);
                    return;
                }
                using (new AutomationFlag(true))
                #endregion STAInvoker
                {
                    if (this.Owner.IsValid)
                    {
                        ((IMultiStatePictureInternal)this).Style = value;
                    }
                    else
                    {
                        throw new COMException("Object is invalid.");
                    }
                }
            }
        }

        /// <summary>
        /// Alignment set through automation ends in the public setter. That setter drops undefined
        /// enum values without an error, so a COM caller passing an out-of-range number sees no
        /// failure and no change.
        /// </summary>
        AlignmentConstants Automation.IViMultiStatePicture.Alignment
        {
            get
            {
                #region STAInvoker
                if (m_STAInvoker.InvokeRequired)
                {
                    STACallWrapper<AlignmentConstants> del = delegate()
                    {
                        return ((Automation.IViMultiStatePicture)this).Alignment;
                    };
                    return m_STAInvoker.Call<AlignmentConstants>(del);
                }
                using (new AutomationFlag(true))
                #endregion STAInvoker
                {
                    if (this.Owner.IsValid)
                    {
                        return ((IMultiStatePictureInternal)this).Alignment;
                    }
                    else
                    {
                        throw new COMException("Object is invalid.");
                    }
                }
            }
            set
            {
                #region STAInvoker
                if (m_STAInvoker.InvokeRequired)
                {
                    STACallWrapperVoid<AlignmentConstants> del = delegate(AlignmentConstants val)
                    {
                        ((Automation.IViMultiStatePicture)this).Alignment = val;
                    };
                    m_STAInvoker.Call<AlignmentConstants>(del, value);
                    return;
                }
                using (new AutomationFlag(true))
                #endregion STAInvoker
                {
                    if (this.Owner.IsValid)
                    {
                        ((IMultiStatePictureInternal)this).Alignment = value;
                    }
                    else
                    {
                        throw new COMException("Object is invalid.");
                    }
                }
            }
        }

        /// <summary>
        /// The automation getter returns the public getter's result. It therefore reads false
        /// whenever the display mode is not custom, even if the stored flag is true.
        /// </summary>
        bool Automation.IViMultiStatePicture.Enabled
        {
            get
            {
                #region STAInvoker
                if (m_STAInvoker.InvokeRequired)
                {
                    STACallWrapper<bool> del = delegate()
                    {
                        return ((Automation.IViMultiStatePicture)this).Enabled;
                    };
                    return m_STAInvoker.Call<bool>(del);
                }
                using (new AutomationFlag(true))
                #endregion STAInvoker
                {
                    if (this.Owner.IsValid)
                    {
                        return ((IMultiStatePictureInternal)this).Enabled;
                    }
                    else
                    {
                        throw new COMException("Object is invalid.");
                    }
                }
            }
            set
            {
                #region STAInvoker
                if (m_STAInvoker.InvokeRequired)
                {
                    STACallWrapperVoid<bool> del = delegate(bool val)
                    {
                        ((Automation.IViMultiStatePicture)this).Enabled = val;
                    };
                    m_STAInvoker.Call<bool>(del, value);
                    return;
                }
                using (new AutomationFlag(true))
                #endregion STAInvoker
                {
                    if (this.Owner.IsValid)
                    {
                        ((IMultiStatePictureInternal)this).Enabled = value;
                    }
                    else
                    {
                        throw new COMException("Object is invalid.");
                    }
                }
            }
        }
        /// <summary>
        /// A set of Embedded through automation reaches the public setter. That setter raises
        /// change notifications for both Embedded and Path on every call.
        /// </summary>
        bool Automation.IViMultiStatePicture.Embedded
        {
            get
            {
                #region STAInvoker
                if (m_STAInvoker.InvokeRequired)
                {
                    STACallWrapper<bool> del = delegate()
                    {
                        return ((Automation.IViMultiStatePicture)this).Embedded;
                    };
                    return m_STAInvoker.Call<bool>(del);
                }
                using (new AutomationFlag(true))
                #endregion STAInvoker
                {
                    if (this.Owner.IsValid)
                    {
                        return ((IMultiStatePictureInternal)this).Embedded;
                    }
                    else
                    {
                        throw new COMException("Object is invalid.");
                    }
                }
            }
            set
            {
                #region STAInvoker
                if (m_STAInvoker.InvokeRequired)
                {
                    STACallWrapperVoid<bool> del = delegate(bool val)
                    {
                        ((Automation.IViMultiStatePicture)this).Embedded = val;
                    };
                    m_STAInvoker.Call<bool>(del, value);
                    return;
                }
                using (new AutomationFlag(true))
                #endregion STAInvoker
                {
                    if (this.Owner.IsValid)
                    {
                        ((IMultiStatePictureInternal)this).Embedded = value;
                    }
                    else
                    {
                        throw new COMException("Object is invalid.");
                    }
                }
            }
        }
        #endregion Automation IViMultiStatePicture

        #region IMultiStatePictureInternal

        /// <summary>
        /// The internal interface properties only forward to the public ones. Automation, internal
        /// callers and the property grid therefore share one implementation.
        /// </summary>
        AlignmentConstants IMultiStatePictureInternal.Alignment
        {
            get
            {
                return this.Alignment;
            }
            set
            {
                this.Alignment = value;
            }
        }

        string IMultiStatePictureInternal.Path
        {
            get
            {
                return this.Path;
            }
            set
            {
                this.Path = value;
            }

        }

        PictureStyleConstants IMultiStatePictureInternal.Style
        {
            get
            {
                return this.Style;
            }
            set
            {
                this.Style = value;
            }
        }

        bool IMultiStatePictureInternal.Enabled
        {
            get
            {
                return this.Enabled;
            }
            set
            {
                this.Enabled = value;
            }
        }

        bool IMultiStatePictureInternal.Embedded
        {
            get
            {
                return this.Embedded;
            }
            set
            {
                this.Embedded = value;
            }
        }

        #endregion IMultiStatePictureInternal

        #region Properties

        #region Display: enabled
        /// <summary>
        /// [Supported by the framework; see Common Language Runtime documentation.]
        /// </summary>
        [HelpID(503422984)]
        [SortOrder(100)]
        [LocalizableDisplayName("MULTISTATEDISPLAY_DISPLAYNAME_PICTUREENABLED", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [DependencyMaster("CE946D1C-540A-42a7-A603-46814F04B21C")]
        [LocalizableDescription("MULTISTATEDISPLAY_DESCRIPTION_PICTUREENABLED", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        public bool Enabled
        {
            get
            {
                // In any display mode other than custom, the getter reports false even though the
                // stored flag is unchanged. Because of this, CanDrawPicture blocks drawing in
                // those modes, and the stored flag comes back once custom mode is selected again.
                if (OpElt.DisplayMode != MultiStateDisplayModeConstants.MultiStateDisplayModeCustom)
                    return false;
                else
                    return this.enabled;
            }
            set
            {
                // The comparison is against the stored field, not the getter, so setting a value
                // while not in custom mode still updates the field.
                if (this.enabled != value)
                {
                    // Only a real change of the stored flag reaches this block, so setting the
                    // same value again raises no Enabled notification and leaves the picture
                    // untouched.
                    this.enabled = value;
                    // The picture's Visible flag follows the stored flag here.
                    // OnActiveStateChanged also sets it, from IsActive, so whichever of the two
                    // runs last decides the picture's visibility.
                    this.picture.Visible = value;
                    // The extent is refreshed only when the picture is switched on.
                    // OperatingElementBounds gives Rectangle.Empty when there is no operating
                    // element.
                    if(this.picture.Visible)
                        this.picture.SetExtent(this.OperatingElementBounds);
                    this.OnPropertyChanged("Enabled");
                }
            }
        }
        #endregion

        #region Picture: Path
        /// <summary>
        /// Gets or sets the path to the picture file used to display the picture for the given interval.
        /// </summary>
        [HelpID(503422985)]
        [DependencyBinding("CE946D1C-540A-42a7-A603-46814F04B21C", true)] //Multistate: enabled
        [SortOrder(90)]
        [LocalizableDisplayName("MULTISTATEDISPLAY_DISPLAYNAME_PICTUREPATH", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [Editor(typeof(PictureFileDialogUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [LocalizableDescription("MULTISTATEDISPLAY_DESCRIPTION_PICTUREPATH", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        public string Path
        {
            get
            {
                // Path is read from the picture object and not from a field of this class. It is
                // saved as part of the Picture value written by GetObjectData.
                return this.picture.PicturePath;
            }
            set
            {
                // If the path is unchanged, there is no extent refresh and no notification. The
                // string comparison is ordinal and case-sensitive, so "A.bmp" and "a.bmp" count as
                // different paths.
                if (value != this.picture.PicturePath)
                {
                    this.picture.PicturePath = value;
                    // After a new path, the extent is reset to the whole element bounds. For
                    // pop-up style, Draw later narrows it to the intersection of those bounds with
                    // the aligned image rectangle.
                    this.picture.SetExtent(this.OperatingElementBounds);
                    this.OnPropertyChanged("Path");
                }
            }
        }
        #endregion

        #region Picture: Style
        /// <summary>
        /// Style is the dependency master that Alignment binds to with vicStylePopUp. This matches
        /// Draw, where only the pop-up style uses the alignment to place the image.
        /// </summary>
        [DependencyMaster("7004A720-C04A-4C32-B360-26630C580F10")]
        [HelpID(503422986)]
        [SortOrder(80)]
        [LocalizableDisplayName("MULTISTATEDISPLAY_DISPLAYNAME_PICTURESTYLE", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [DependencyBinding("CE946D1C-540A-42a7-A603-46814F04B21C", true)] //Multistate: enabled
        [LocalizableDescription("MULTISTATEDISPLAY_DESCRIPTION_PICTURESTYLE", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        public PictureStyleConstants Style
        {
            get
            {
                // Style is stored only on the picture, so after Dispose has cleared the picture
                // this getter dereferences null just like Path.
                return picture.Style;
            }
            set
            {
                // The extent is set before the style changes; like the Embedded setter, this one
                // sends a notification even when the value is the same.
                this.picture.SetExtent(this.OperatingElementBounds);
                this.picture.Style = value;
                this.OnPropertyChanged("Style");
            }
        }
        #endregion

        #region Picture: Alignment
        /// <summary>
        /// Gets or sets the horizontal and vertical alignment of the displayed picture of an multi state interval
        /// in the #vicStylePopUp style.
        /// </summary>
        /// <remarks>
        /// <para>
        /// Ignored in the other styles.
        /// </para>
        /// </remarks>
        [Editor(typeof(CaptionAllignmentUIEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [HelpID(503422987)]
        [DependencyBinding("7004A720-C04A-4C32-B360-26630C580F10", PictureStyleConstants.vicStylePopUp)] //Multistate: picture style
        [DependencyBinding("CE946D1C-540A-42a7-A603-46814F04B21C", true)] //Multistate: enabled
        [SortOrder(70)]
        [LocalizableDisplayName("MULTISTATEDISPLAY_DISPLAYNAME_PICTUREALIGNMENT", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [LocalizableDescription("MULTISTATEDISPLAY_DESCRIPTION_PICTUREALIGNMENT", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        public AlignmentConstants Alignment
        {
            get
            {
                return this.alignment;
            }
            set
            {
                // Both conditions must hold: the value must differ, and it must be a defined
                // AlignmentConstants member. For example, SetPropertiesAsString casting the token
                // "99" gives a value that fails IsDefined. That value is dropped without an
                // exception, and the method still reports success.
                if (value != this.alignment && Enum.IsDefined(typeof(AlignmentConstants), value))
                {
                    this.alignment = value;
                    // Alignment is the only setter in this file that also marks the element
                    // modified and invalidates it. Invalidate requests a repaint of OpElt.Bounds
                    // and does nothing when OpElt is null.
                    this.picture.SetExtent(this.OperatingElementBounds);
                    this.SetModified();
                    this.Invalidate();
                    // The notification comes last, so listeners see the new alignment, the
                    // refreshed extent and the modified state.
                    this.OnPropertyChanged("Alignment");
                }
            }
        }
        #endregion
        #region Picture: Embedded
        [LocalizableDisplayName("INSTRFUNDAMENTALS_DISPLAYNAME_PICTUREEMBEDDED", "torneTec.Visualization.Instruments.Properties.Resources", "InstrumentFundamentals")]
        [HelpID(503423049)]
        [LocalizableDescription("INSTRFUNDAMENTALS_DESCRIPTION_PICTUREEMBEDDED", "torneTec.Visualization.Instruments.Properties.Resources", "InstrumentFundamentals")]
        [SortOrder(-300)]
        [DependencyBinding("DE84CCD2-299E-47e6-BD57-A85DEE576282", true)] //Instrument fundamentals: embedding active
        public bool Embedded
        {
            get
            {
                // Embedded is stored only on the picture. Unlike Path and Alignment, neither
                // accessor compares against the old value.
                return this.picture.Embedded;
            }
            set
            {
                // There is no change check, so each set raises both notifications. Path is
                // notified as well, so anything showing Path reads it again after the embedding
                // flag changes.
                this.picture.Embedded = value;
                this.OnPropertyChanged("Embedded");
                this.OnPropertyChanged("Path");
            }
        }
        #endregion
        #endregion
    }
}
