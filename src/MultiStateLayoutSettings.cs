/*
 * Holds how a multi-state display divides its area between text and LED: a layout mode that says
 * where the text sits, and the text's share as a whole percentage. COM clients reach both values
 * through the explicit IViMultiStateLayoutSettings members. Those members marshal to the STA
 * thread when needed, check that the owning MultiStateGlobalSettings is valid, and then go through
 * the internal interface to the public properties. The public setters keep values in range,
 * realign the owner's text and refresh layout and painting. They also raise a "Layout" change on
 * the owner. ToString builds a localized summary that Equals also compares, and the ISerializable
 * members store mode, ratio and owner under named keys.
 */
using System;
using System.ComponentModel;
using torneTec.Common.Automation;
using torneTec.Common.Automation.Enums;
using torneTec.Visualization.Automation;
using torneTec.Visualization.Automation.Internal;
using torneTec.Visualization.Instruments.Properties;
using torneTec.Visualization.PropertyGrid;
using System.Resources;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;

namespace torneTec.Visualization.Instruments
{


	/// <summary>
	/// Represents the MultiStateLayoutSettings object
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)]
	[Serializable]

	[ComVisible(true)]
	[ComDefaultInterface(typeof(IViMultiStateLayoutSettings))]
	
	[Visualization.AssignPropertiesDescriptor(typeof(torneTec.Visualization.AssignPropertiesDescriptor))]
	public class MultiStateLayoutSettings : IViMultiStateLayoutSettings, IMultiStateLayoutSettingsInternal, ISerializable, INotifyPropertyChanged
	{
		#region IViMultiStateLayoutSettings Members

		#region Private Fields
		
		/// <summary>
		/// Each instance has its own invoker, which the COM members use to tell whether a call
		/// arrived off its thread.
		/// </summary>
		private STAInvoker					m_STAInvoker = new STAInvoker();

		/// <summary>
		/// Every setter dereferences the owner and the owner's Owner, so a settings object with a
		/// null owner throws on any change.
		/// </summary>
		private MultiStateGlobalSettings	m_Owner = null;

		private MultiStateLayoutConstants	m_Mode = MultiStateLayoutConstants.msstMultiStateLayoutTextRight;
		/// <summary>
		/// The default of 70 gives the text 70% and the LED the remaining 30%.
		/// </summary>
		private int m_PercentualTextToLedRatio = 70;

		#endregion
		
		#region Constructor

		/// <summary>
		/// Creates a new instance of MultiStateLayoutSettings
		/// </summary>
		public MultiStateLayoutSettings(MultiStateGlobalSettings owner)
		{
			m_Owner = owner;
		}

		#endregion

		MultiStateLayoutConstants IViMultiStateLayoutSettings.Mode
		{
			get
			{
                // A call from another thread is re-run on the STA thread through the same explicit
                // member, so the validity check below always runs on that thread.
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<MultiStateLayoutConstants> callWrapper = () => (this as IViMultiStateLayoutSettings).Mode;
                    return m_STAInvoker.Call<MultiStateLayoutConstants>(callWrapper);
                }

				using (new AutomationFlag(true))
				{
					// An owner that reports itself invalid turns every COM read or write into a
					// COMException instead of touching the settings.
					if (this.Owner.IsValid == true)
					{
                        // The value is read through the internal interface, which forwards to the
                        // public Mode property.
                        return (this as IMultiStateLayoutSettingsInternal).Mode;
					}
					else
					{
						throw new System.Runtime.InteropServices.COMException("Object is invalid.");
					}
				}
			}
			set
			{
                if (m_STAInvoker.InvokeRequired)
                {
                    // The lambda writes back into this same explicit member, so after marshalling
                    // the write goes through the flag and validity check like a direct call.
                    STAInvoker.STACallWrapperVoid<MultiStateLayoutConstants> callWrapper = newMode => (this as IViMultiStateLayoutSettings).Mode = newMode;
                    m_STAInvoker.Call<MultiStateLayoutConstants>(callWrapper, value);
                    return;
                }

                using (new AutomationFlag(true))
                {
                    if (this.Owner.IsValid == true)
                    {
                        (this as IMultiStateLayoutSettingsInternal).Mode = value;
                    }
                    else
                    {
                        throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                    }
                }
			}
		}

		int IViMultiStateLayoutSettings.PercentageTextToLedRatio
		{
			get
			{
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<int> callWrapper = () => (this as IViMultiStateLayoutSettings).PercentageTextToLedRatio;
                    return m_STAInvoker.Call<int>(callWrapper);
                }

				using (new AutomationFlag(true))
				{
					if (this.Owner.IsValid == true)
					{
						return (this as IMultiStateLayoutSettingsInternal).PercentageTextToLedRatio;
					}
					else
					{
						throw new System.Runtime.InteropServices.COMException("Object is invalid.");
					}
				}
			}
			set
			{
                if (m_STAInvoker.InvokeRequired)
                {
                    // The marshalled setter re-enters this explicit member on the STA thread and
                    // then returns, so the write is not done twice.
                    STAInvoker.STACallWrapperVoid<int> callWrapper = newRatio => (this as IViMultiStateLayoutSettings).PercentageTextToLedRatio = newRatio;
                    m_STAInvoker.Call<int>(callWrapper, value);
                    return;
                }

				using (new AutomationFlag(true))
				{
					if (this.Owner.IsValid == true)
					{
                        (this as IMultiStateLayoutSettingsInternal).PercentageTextToLedRatio = value;
					}
					else
					{
						throw new System.Runtime.InteropServices.COMException("Object is invalid.");
					}
				}
			}
		}
		#endregion
		#region Internal Properties
		/// <summary>
		/// Owner of this MultiStateLayoutSettings object
		/// </summary>
		internal MultiStateGlobalSettings Owner
		{
			get
			{
				return m_Owner;
			}
		}

		#endregion
		#region Private Methods

		/// <summary>
		/// Deserialization Contructor
		/// </summary>
		protected MultiStateLayoutSettings(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			// Reads back the keys that GetObjectData writes; a missing key makes SerializationInfo
			// throw, so streams must contain all three.
			m_Mode = (MultiStateLayoutConstants) info.GetValue("MultiStateLayout", typeof(MultiStateLayoutConstants));
			m_PercentualTextToLedRatio = info.GetInt32("PercentualTextToLedRatio");
			m_Owner = (MultiStateGlobalSettings) info.GetValue("Owner", typeof(MultiStateGlobalSettings));
		}
		/// <summary>
		/// Aligns the text toward the side where the LED sits. For example, TextRight puts the LED
		/// on the left, so the text is aligned left-middle. Full mode centres it. A mode outside
		/// these five leaves the alignment unchanged.
		/// </summary>
		private void UpdateTextAlignment()
		{
			if (m_Mode == MultiStateLayoutConstants.msstMultiStateLayoutFull)
				Owner.Text.Alignment = AlignmentConstants.vicMiddleMiddle;
			else if (m_Mode == MultiStateLayoutConstants.msstMultiStateLayoutTextBottom)
				Owner.Text.Alignment = AlignmentConstants.vicMiddleTop;
			else if (m_Mode == MultiStateLayoutConstants.msstMultiStateLayoutTextTop)
				Owner.Text.Alignment = AlignmentConstants.vicMiddleBottom;
			else if (m_Mode == MultiStateLayoutConstants.msstMultiStateLayoutTextRight)
				Owner.Text.Alignment = AlignmentConstants.vicLeftMiddle;
			else if (m_Mode == MultiStateLayoutConstants.msstMultiStateLayoutTextLeft)
				Owner.Text.Alignment = AlignmentConstants.vicRightMiddle;
		}
		#endregion

		#region Overrides

		/// <summary>
		/// Determines whether the specified Object is equal to the current Object
		/// </summary>
		public override bool Equals(object obj)
		{
			MultiStateLayoutSettings settings = obj as MultiStateLayoutSettings;
			// Equality depends only on the rendered summary. In Full mode the ratio is not part of
			// the string, so two Full settings with different ratios count as equal.
			if ((settings!=null) && (settings.ToString() == this.ToString()))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns a string that represents the current Object
		/// </summary>
		public override string ToString()
		{
			string ret = "";

			// For TextRight at 70 the result is the TEXTRIGHT resource plus " (70%) / ", then the
			// LEDLEFT resource plus " (30%) ", with a trailing space. Any other mode value returns
			// an empty string.
			switch (m_Mode)
			{
				case MultiStateLayoutConstants.msstMultiStateLayoutTextRight:
					ret = Resources.MULTISTATEDIPSLAY_TEXTRIGHT + " (" + m_PercentualTextToLedRatio + "%) / ";
					ret += Resources.MULTISTATEDIPSLAY_LEDLEFT + " (" + (100 - m_PercentualTextToLedRatio) + "%) ";
					break;
				case MultiStateLayoutConstants.msstMultiStateLayoutTextLeft:
					ret = Resources.MULTISTATEDIPSLAY_TEXTLEFT + " (" + m_PercentualTextToLedRatio + "%) / ";
					ret += Resources.MULTISTATEDIPSLAY_LEDRIGHT + " (" + (100 - m_PercentualTextToLedRatio) + "%) ";
					break;
				case MultiStateLayoutConstants.msstMultiStateLayoutTextBottom:
					ret = Resources.MULTISTATEDIPSLAY_TEXTBOTTOM + " (" + m_PercentualTextToLedRatio + "%) / ";
					ret += Resources.MULTISTATEDIPSLAY_LEDTOP + " (" + (100 - m_PercentualTextToLedRatio) + "%) ";
					break;
				case MultiStateLayoutConstants.msstMultiStateLayoutTextTop:
					ret = Resources.MULTISTATEDIPSLAY_TEXTTOP + " (" + m_PercentualTextToLedRatio + "%) / ";
					ret += Resources.MULTISTATEDIPSLAY_LEDBOTTOM + " (" + (100 - m_PercentualTextToLedRatio) + "%) ";
					break;
				case MultiStateLayoutConstants.msstMultiStateLayoutFull:
					ret =  Resources.MULTISTATEDISPLAY_TOOLTIP_FULLSIZE;
					break;
			}

			return ret;
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Specifies the layout of the MultiStateLed
		/// </summary>
		[LocalizableDescription("MULTISTATEDISPLAY_DESCRIPTION_LAYOUTMODE", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
		[LocalizableDisplayName("MULTISTATEDISPLAY_DISPLAYNAME_LAYOUTMODE", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
		[HelpID(503423002)]
		public MultiStateLayoutConstants Mode
		{
			get
			{
				return m_Mode;
			}
			set
			{
				if (m_Mode != value)
				{
					// A value that is not a defined enum member is ignored silently, with no
					// exception and no notification.
					if (Enum.IsDefined(typeof(MultiStateLayoutConstants), value))
					{
						m_Mode = value;
						// Alignment is updated before bounds are recomputed and the control
						// repainted, so the next paint already uses the new alignment.
						UpdateTextAlignment();
						m_Owner.Owner.UpdateBounds();
						m_Owner.Owner.Invalidate();
						Owner.OnPropertyChanged("Layout");
					}
				}
			}
		}

		/// <summary>
		/// Specifies the ratio between the absolute text size and the LED size
		/// if the LED and text are displayed at the same time.
		/// </summary>
		[HelpID(503423003)]
		[LocalizableDisplayName("MULTISTATEDISPLAY_DISPLAYNAME_LEDTOTEXTRATIO", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
		[LocalizableDescription("MULTISTATEDISPLAY_DESCRIPTION_LEDTOTEXTRATIO", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
		public int PercentualTextToLedRatio
		{
			get
			{
				return m_PercentualTextToLedRatio;
			}
			set
			{
				if (m_PercentualTextToLedRatio != value)
				{
					// Out-of-range values are clamped, not rejected: -5 stores 0 and 120 stores
					// 100. The comparison above uses the raw value, so setting 120 when already at
					// 100 still refreshes and notifies.
					if (value < 0)
					{
						m_PercentualTextToLedRatio = 0;
					}
					else if (value > 100)
					{
						m_PercentualTextToLedRatio = 100;
					}
					else
					{
						m_PercentualTextToLedRatio = value;
					}
					m_Owner.Owner.UpdateBounds();
					m_Owner.Owner.Invalidate();
					// The change is raised on the owner under the name "Layout", not on this
					// object under the property's own name.
					Owner.OnPropertyChanged("Layout");
				}
			}
		}

		#endregion



		#region ISerializable Members

		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{	    
			// A version number is written next to the data so readers of the stream can tell which
			// layout of keys it has.
			info.AddValue("MultiStateLayoutSettingsVersion", 1);
			info.AddValue("Owner", m_Owner, typeof(MultiStateLedSettings));
			info.AddValue("MultiStateLayout", m_Mode);
			info.AddValue("PercentualTextToLedRatio", m_PercentualTextToLedRatio);
		}

		#endregion

		#region IMultiStateLayoutSettingsInternal Members

		MultiStateLayoutConstants IMultiStateLayoutSettingsInternal.Mode
		{
			get
			{
				return this.Mode;
			}
			set
			{
				this.Mode = value;
			}
		}

		int IMultiStateLayoutSettingsInternal.PercentageTextToLedRatio
		{
			get
			{
                return this.PercentualTextToLedRatio;
			}
			set
			{
                this.PercentualTextToLedRatio = value;
			}
		}

		#endregion

        #region INotifyPropertyChanged Members

        /// <inheritdoc />
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the PropertyChanged event
        /// </summary>
        internal void OnPropertyChanged(string propertyName)
        {
            // Raises the event only when handlers are attached, so a change with no subscribers
            // has no effect.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

    }
}
