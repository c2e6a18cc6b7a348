/*
 * Holds one text message of a multi-state display: an enabled flag, a text and a color, drawn into
 * the shared text bounds. The message is persisted through ISerializable and through a legacy
 * comma-separated string, and it is exposed to COM automation. The public setters mark the element
 * modified, invalidate the text bounds and raise a change notification, but only when the value
 * really changes. Automation calls go through the STAInvoker when InvokeRequired. Otherwise they
 * set an automation flag, check that the owner is valid and forward to the IMessageInternal
 * members, which call the public properties. Drawing and the Enabled rules depend on the display
 * mode and the variable manager, both reached through the owner chain.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Runtime.Serialization;

using torneTec.Visualization.Automation;
using torneTec.Common.Automation.Enums;
using torneTec.Visualization.Automation.Internal;
using torneTec.Visualization.Layouter;
using torneTec.Visualization.PropertyGrid;
using System.Drawing;
using torneTec.Visualization.Renderer;
using System.Windows.Forms;
using STAInvoker = torneTec.Common.Automation.STAInvoker;
using System.Runtime.InteropServices;

namespace torneTec.Visualization.Instruments
{
	/// <summary>
	/// With ClassInterfaceType.None and ComDefaultInterface, COM clients get IViMessage as the
	/// default interface instead of a generated class interface.
	/// </summary>
	[Serializable, ComDefaultInterface(typeof(IViMessage)), TypeConverter(typeof(ExpandableObjectConverter)), ComVisible(true), ClassInterface(ClassInterfaceType.None)]
	public class Message : MultiStateDisplayElement, IViMessage, IMessageInternal
	{
		public Message(MultiStateIntervalBase owner):base(owner)
		{
		}

		/// <summary>
		/// The fields are read straight from the keys written by GetObjectData. This bypasses the
		/// setters, so no modification, invalidation or change event fires, and the display-mode
		/// check in the Enabled setter does not apply.
		/// </summary>
		public Message(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			m_Enabled = info.GetBoolean("Enabled");
			m_Color = (Color)info.GetValue("Color", typeof(Color));
			m_Text = info.GetString("Text");
		}

		#region backwards compatibility

		/// <summary>
		/// Builds "flag,text,argb". For example, an enabled message with text "Hi" in Color.Black
		/// gives "1,Hi,-16777216", because ToArgb of opaque black is 0xFF000000 as a signed int.
		/// </summary>
		internal string GetPropertiesAsString()
		{
			string enabledAsString = (m_Enabled) ? "1" : "0";
			string str = enabledAsString + "," + m_Text;
			str = str + "," + m_Color.ToArgb().ToString();
			return str;
		}

		/// <summary>
		/// Parses the three tokens written by GetPropertiesAsString through the public setters, so
		/// Enabled is only stored in custom mode. A missing or unparsable token ends parsing and
		/// returns false. Values assigned before the failure stay set: ["1","Hi","x"] sets Enabled
		/// and Text, then fails on the color.
		/// </summary>
		internal bool SetPropertiesAsString(string[] messageTokens)
		{
			bool result = false;
			try
			{
				// "0" gives false and any other integer gives true; a non-numeric token throws and
				// is caught below.
				Enabled = Convert.ToBoolean(Convert.ToInt32(messageTokens[0]));
				Text = messageTokens[1];
				Color = Color.FromArgb(Convert.ToInt32(messageTokens[2]));
				result = true;
			}
			catch(Exception)
			{
			}
			return result;
		}
		#endregion

		#region drawing

		internal void Draw(PaintEventArgs e)
		{
			Rectangle txtBounds = GlobalSettings.Text.Bounds;
			// Nothing is drawn when the message reports disabled or when the text bounds are zero
			// in width or height.
			if (Enabled && txtBounds.Width != 0 && txtBounds.Height != 0)
			{
				// A new StringFormat is made on each call from the shared text settings and
				// disposed at the end. Trimming is None so the text is never shortened with
				// ellipsis or cut at a character.
				StringFormat strformat = StringFormatHelper.CreateStringFormat(GlobalSettings.Text.WordWrap, GlobalSettings.Text.WordWrap, GlobalSettings.Text.Alignment);
				strformat.Trimming = StringTrimming.None;
				Font font = GlobalSettings.Text.Font;
				// Text is drawn in its color only when the variable manager is enabled and the
				// fourth owner up is active. Otherwise it is drawn embossed, using that owner's
				// two disabled foreground colors.
				if (Owner.Owner.Owner.VariableManager.Enabled && Owner.Owner.Owner.Owner.IsActive)
				{
					Brush brush = new SolidBrush(GetColorToDraw());
					e.Graphics.DrawString(GetTextToDraw(), font, brush, txtBounds, strformat);
					brush.Dispose();
				}
				else
				{
					DisabledRenderer.DrawDisabledText(e.Graphics, GetTextToDraw(), font, Owner.Owner.Owner.Owner.ColorProvider.ForegroundDisabledLeftUpUnSelected, Owner.Owner.Owner.Owner.ColorProvider.ForegroundDisabledRightDown, txtBounds, strformat);
				}
				strformat.Dispose();
			}
		}

		/// <summary>
		/// Returns the variable manager's no-value string when there is no value. Otherwise it
		/// returns the message text, with the value appended when DisplayValue is set. For example,
		/// text "Open" and value 3 give "Open (3)".
		/// </summary>
		private string GetTextToDraw()
		{
			string str = m_Text;
			if (Owner.Owner.Owner.VariableManagerHasNoValue)
			{
				str = Owner.Owner.Owner.VariableManager.NoValueString;
			}
			else
			{
				if (GlobalSettings.Text.DisplayValue == true)
				{
					str = str + " (" + Convert.ToString(Owner.Owner.Owner.VariableManager.Value) + ")";
				}
			}
			return str;
		}

		private Color GetColorToDraw()
		{
			Color colorToUse = m_Color;
			// An instrument that exists but is inactive forces its read-only foreground color.
			// With no instrument, the stored color is kept.
			if (Instrument != null && (Instrument.IsActive == false))
			{
				colorToUse = Instrument.ColorProvider.ForegroundReadonly;
			}
			return colorToUse;
		}
		#endregion
		#region properties

		/// <summary>
		/// Used only by the IViMessage members, to decide whether a call must be routed through the
		/// invoker.
		/// </summary>
		private STAInvoker m_STAInvoker = new STAInvoker();

		private Color m_Color = Color.Black;
		[SortOrder(100)]
		[LocalizableDescription("MULTISTATEDISPLAY_DESCRIPTION_TEXTENABLED", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument"),
		DependencyMaster("0265CC59-B0D1-495c-9DD4-2C6112BD0BE1"),
		LocalizableDisplayName("MULTISTATEDISPLAY_DISPLAYNAME_TEXTENABLED", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument"),HelpID(503422981)]
		public bool Enabled
		{
			get
			{
				// Text and LED-and-text modes always report enabled, the LED
				// mode always reports disabled; only other modes return the stored flag.
				bool enabled = m_Enabled;
				// The mode is read on every access, so a change of display mode changes the
				// reported value at once, without touching m_Enabled.
				MultiStateDisplayModeConstants multiStateDisplayMode = Owner.Owner.Owner.DisplayMode;
				if (multiStateDisplayMode == MultiStateDisplayModeConstants.MultiStateDisplayModeText || multiStateDisplayMode == MultiStateDisplayModeConstants.MultiStateDisplayModeLedAndText)
				{
					enabled = true;
				}
				else if (multiStateDisplayMode == MultiStateDisplayModeConstants.MultiStateDisplayModeLed)
				{
					enabled = false;
				}
				return enabled;
			}
			set
			{
				MultiStateDisplayModeConstants multiStateDisplayMode = Owner.Owner.Owner.DisplayMode;
				// The stored flag changes only in custom mode; in other modes the assignment
				// is ignored without error.
				if (multiStateDisplayMode == MultiStateDisplayModeConstants.MultiStateDisplayModeCustom)
				{
					if ((m_Enabled != value))
					{
						m_Enabled = value;
						SetModified();
						Invalidate(GlobalSettings.Text.Bounds);
						OnPropertyChanged("Enabled");
					}
				}
			}
		}

		/// <summary>
		/// Starts true; only the custom-mode setter, the legacy string path and deserialization
		/// change it.
		/// </summary>
		private bool m_Enabled = true;
		
		[DependencyBinding("0265CC59-B0D1-495c-9DD4-2C6112BD0BE1", true), SortOrder(90),
		LocalizableDisplayName("MULTISTATEDISPLAY_DISPLAYNAME_TEXT", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument"),HelpID(503422982), LocalizableDescription("MULTISTATEDISPLAY_DESCRIPTION_TEXT", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
		public string Text
		{
			get
			{
				return m_Text;
			}
			set
			{
				// Null is ignored without error, so this setter never stores null.
				if (value != null)
				{
					if (m_Text != value)
					{
						m_Text = value;
						SetModified();
						Invalidate(GlobalSettings.Text.Bounds);
						OnPropertyChanged("Text");
					}
				}
			}
		}
		/// <summary>
		/// Starts empty, so a new message draws no text unless a value is shown.
		/// </summary>
		private string m_Text = "";
			
		[SortOrder(80), DependencyBinding("0265CC59-B0D1-495c-9DD4-2C6112BD0BE1", true),
		LocalizableDisplayName("MULTISTATEDISPLAY_DISPLAYNAME_TEXTCOLOR", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument"),HelpID(503422983), AlphaChannelSupported(), LocalizableDescription("MULTISTATEDISPLAY_DESCRIPTION_TEXTCOLOR", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
		public Color Color
		{
			get
			{
				return m_Color;
			}
			set
			{
				// System.Drawing.Color equality also compares name and known-color state. So
				// assigning Color.FromArgb(Color.Black.ToArgb()) over Color.Black counts as a
				// change and fires the update.
				if ((m_Color != value))
				{
					m_Color = value;
					SetModified();
					Invalidate(GlobalSettings.Text.Bounds);
					OnPropertyChanged("Color");
				}
			}
		}
		#endregion
		#region Serialization

		/// <summary>
		/// The keys written here must match those read by the deserialization constructor; they are
		/// written after the base class's data.
		/// </summary>
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("MessageVersion", 1);
			info.AddValue("Enabled", m_Enabled);
			info.AddValue("Color", m_Color, typeof(Color));
			info.AddValue("Text", m_Text);
		}

		#endregion

		#region IMessageInternal Members

		/// <summary>
		/// Each IMessageInternal member forwards to the public property, so the display-mode rules,
		/// null handling and change notification also apply to automation.
		/// </summary>
		bool IMessageInternal.Enabled
		{
			get
			{
				return Enabled;
			}
			set
			{
				Enabled = value;
			}
		}

		/// <summary>
		/// Over automation the color is an int in OBGR form; ConversionHelper converts it in both
		/// directions.
		/// </summary>
		int IMessageInternal.Color
		{
			get
			{
				return ConversionHelper.ConvertColorToOBGR(Color);
			}
			set
			{
				Color = ConversionHelper.ConvertOBGRToColor(value);
			}
		}

		string IMessageInternal.Text
		{
			get
			{
				return Text;
			}
			set
			{
				Text = value;
			}
		}
		#endregion

		#region IViMessage Members

		/// <summary>
		/// If InvokeRequired, a delegate to this explicit accessor is built by its full metadata
		/// name and called through the invoker. That name must match exactly, or CreateDelegate
		/// throws. Otherwise the automation flag is held for the call, and an invalid owner raises
		/// a COMException. The other IViMessage members follow the same pattern.
		/// </summary>
		string IViMessage.Text
		{
			get
			{
				if (this.m_STAInvoker.InvokeRequired)
				{
					STAInvoker.STACallWrapper<string> getterDelegate = (STAInvoker.STACallWrapper<string>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<string>), this, "torneTec.Visualization.Automation.IViMessage.get_Text");
					return this.m_STAInvoker.Call(getterDelegate);
				}
				else
				{
					// The flag is disposed when the using block ends, also when the COMException
					// is thrown.
					using (new torneTec.Common.Automation.AutomationFlag(true))
					{
						if (Owner.IsValid)
						{
							return ((IMessageInternal)this).Text;
						}
						else
						{
							throw new System.Runtime.InteropServices.COMException("Object is invalid.");
						}
					}
				}
			}
			set
			{
				if (this.m_STAInvoker.InvokeRequired)
				{
					// The setter uses the void wrapper, passing the new value on to the re-entered
					// accessor.
					STAInvoker.STACallWrapperVoid<string> setterDelegate = (STAInvoker.STACallWrapperVoid<string>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid<string>), this, "torneTec.Visualization.Automation.IViMessage.set_Text");
					this.m_STAInvoker.Call(setterDelegate, value);
				}
				else
				{
					using (new torneTec.Common.Automation.AutomationFlag(true))
					{
						if (Owner.IsValid)
						{
							((IMessageInternal)this).Text = value;
						}
						else
						{
							throw new System.Runtime.InteropServices.COMException("Object is invalid.");
						}
					}
				}
			}
		}

		int IViMessage.Color
		{
			get
			{
				if (this.m_STAInvoker.InvokeRequired)
				{
					STAInvoker.STACallWrapper<int> getterDelegate = (STAInvoker.STACallWrapper<int>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<int>), this, "torneTec.Visualization.Automation.IViMessage.get_Color");
					return this.m_STAInvoker.Call(getterDelegate);
				}
				else
				{
					using (new torneTec.Common.Automation.AutomationFlag(true))
					{
						if (Owner.IsValid)
						{
							return ((IMessageInternal)this).Color;
						}
						else
						{
							throw new System.Runtime.InteropServices.COMException("Object is invalid.");
						}
					}
				}
			}
			set
			{
				if (this.m_STAInvoker.InvokeRequired)
				{
					STAInvoker.STACallWrapperVoid<int> setterDelegate = (STAInvoker.STACallWrapperVoid<int>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid<int>), this, "torneTec.Visualization.Automation.IViMessage.set_Color");
					this.m_STAInvoker.Call<int>(setterDelegate, value);
				}
				else
				{
					using (new torneTec.Common.Automation.AutomationFlag(true))
					{
						if (Owner.IsValid)
						{
							((IMessageInternal)this).Color = value;
						}
						else
						{
							throw new System.Runtime.InteropServices.COMException("Object is invalid.");
						}
					}
				}
			}
		}

		bool IViMessage.Enabled
		{
			get
			{
				if (this.m_STAInvoker.InvokeRequired)
				{
					STAInvoker.STACallWrapper<bool> getterDelegate = (STAInvoker.STACallWrapper<bool>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<bool>), this, "torneTec.Visualization.Automation.IViMessage.get_Enabled");
					return this.m_STAInvoker.Call(getterDelegate);
				}
				else
				{
					using (new torneTec.Common.Automation.AutomationFlag(true))
					{
						if (Owner.IsValid)
						{
							return ((IMessageInternal)this).Enabled;
						}
						else
						{
							throw new System.Runtime.InteropServices.COMException("Object is invalid.");
						}
					}
				}
			}
			set
			{
				if (this.m_STAInvoker.InvokeRequired)
				{
					STAInvoker.STACallWrapperVoid<bool> setterDelegate = (STAInvoker.STACallWrapperVoid<bool>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid<bool>), this, "torneTec.Visualization.Automation.IViMessage.set_Enabled");
					this.m_STAInvoker.Call<bool>(setterDelegate, value);
				}
				else
				{
					using (new torneTec.Common.Automation.AutomationFlag(true))
					{
						if (Owner.IsValid)
						{
							((IMessageInternal)this).Enabled = value;
						}
						else
						{
							throw new System.Runtime.InteropServices.COMException("Object is invalid.");
						}
					}
				}
			}
		}
		#endregion
	}
}
