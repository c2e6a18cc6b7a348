/*
 * Models one interval of a multi-state display as a bundle of four parts (LED, message, picture,
 * sound) held by a MultiStateIntervals collection. Setting IsActiveInterval pushes the active flag
 * into the LED, message and picture and raises ActiveIntervalStateChanged, and Draw paints the
 * three visual parts in a fixed order. RegisterEvents, which is called from OnDeserialization
 * here, forwards LED and message property changes as this object's PropertyChanged. The parts can
 * be filled from an IntervalReader or round-tripped through ISerializable. The explicit
 * IViMultiStateIntervalBase getters expose the parts to COM automation after moving onto the
 * invoker's thread and checking that the owner is still valid.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Security.Permissions;
using torneTec.Visualization.Automation;
using torneTec.Visualization.Automation.Internal;
using torneTec.Visualization.Instruments.MFCDeserialization;
using torneTec.Visualization.PropertyGrid;
using torneTec.Common.Automation;

namespace torneTec.Visualization.Instruments
{
    [ComVisible(true)]
    [Serializable]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IViMultiStateIntervalBase))]
    public class MultiStateIntervalBase : IViMultiStateIntervalBase, IMultiStateIntervalBaseInternal, ISerializable, IDeserializationCallback, IDisposable
    {
        #region Member fields

        /// <summary>
        /// Plain backing flag. Changing it through IsActiveInterval also updates the parts and
        /// raises the event, while Dispose writes it directly and so does neither.
        /// </summary>
        private bool isActiveInterval = false;
        private Led m_Led;
        private Message m_Message;
        private MultiStatePicture m_MultiStatePicture;
        private Sound m_Sound;
        /// <summary>
        /// Collection that holds this interval. Its IsValid gates all four automation getters, and
        /// its own Owner supplies GlobalSettings.
        /// </summary>
        private MultiStateIntervals m_Owner;

        /// <summary>
        /// Localized label read once when the type initializes; it prefixes each default message
        /// text built in the public constructor.
        /// </summary>
        private static string stateString = Properties.Resources.MULTISTATEDISPLAY_STATE;

        /// <summary>
        /// Set at the end of Dispose under the lock, so later Dispose calls return early.
        /// </summary>
        private bool disposed = false;

        /// <summary>
        /// Created by the field initializer, so it exists after either constructor, including the
        /// deserialization one, which assigns nothing to it.
        /// </summary>
        private STAInvoker m_STAInvoker = new STAInvoker();

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the MultiStateIntervalBase class.
        /// </summary>
        public MultiStateIntervalBase(MultiStateIntervals owner)
        {
            m_Owner = owner;

            m_Led = new Led(this);
            m_Message = new Message(this);
            // Default caption is the label, an underscore and the owner's current Count padded to
            // at least five digits. With 7 entries already present the suffix is _00007, and a
            // count of 123456 gives _123456.
            m_Message.Text = stateString + "_" + owner.Count.ToString("00000");
            m_MultiStatePicture = new MultiStatePicture(this);
            m_Sound = new Sound(this);
        }

        /// <summary>
        /// Restores the four parts and the owner by the same keys GetObjectData writes. Field
        /// initializers still run for this constructor, so the interval starts inactive with a
        /// fresh invoker; event forwarding is attached later in OnDeserialization.
        /// </summary>
        protected MultiStateIntervalBase(SerializationInfo info, StreamingContext context)
        {
            m_Led = (Led)info.GetValue("Led", typeof(Led));
            m_Message = (Message)info.GetValue("Message", typeof(Message));
            m_MultiStatePicture = (MultiStatePicture)info.GetValue("MultiStatePicture", typeof(MultiStatePicture));
            m_Sound = (Sound)info.GetValue("Sound", typeof(Sound));
            m_Owner = (MultiStateIntervals)info.GetValue("Owner", typeof(MultiStateIntervals));
        }

        #endregion

        /// <summary>
        /// Finalizer path, reached only when Dispose() was not called, since Dispose() suppresses
        /// finalization.
        /// </summary>
        ~MultiStateIntervalBase()
        {
            Dispose(false);
        }
        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Locks on the instance so concurrent Dispose calls cannot both pass the disposed
            // check; the flag is set last, after the cleanup steps.
            lock (this)
            {
                if (this.disposed)
                {
                    return;
                }

                // Written to the field, not the property, so the parts keep their IsActive values
                // and ActiveIntervalStateChanged is not raised during teardown.
                this.isActiveInterval = false;
                this.UnRegisterEvents();
                // Of the four parts, only the picture is disposed here.
                if (this.Picture != null)
                {
                    this.Picture.Dispose();
                }
                this.disposed = true;
            }
        }

        #endregion

        #region Event handling

        /// <summary>
        /// Raised when the interval becomes active or inactive.
        /// </summary>
        public event EventHandler ActiveIntervalStateChanged;

        /// <summary>
        /// Called when the interval becomes active or inactive.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        internal virtual void OnActiveIntervalStateChanged(object sender, EventArgs e)
        {
            // Handlers always receive this instance and EventArgs.Empty, whatever sender and e
            // were passed in.
            if (this.ActiveIntervalStateChanged != null)
            {
                this.ActiveIntervalStateChanged(this, EventArgs.Empty);
            }
        }

        #endregion

        #region Internal properties

        internal bool IsValid
        {
            // Delegates to the owning collection; the automation getters read Owner.IsValid
            // directly and get the same result.
            get { return m_Owner.IsValid; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the interval is active.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [is active interval]; otherwise, <c>false</c>.
        /// </value>
        internal bool IsActiveInterval
        {
            get
            {
                return this.isActiveInterval;
            }
            set
            {
                // Guarding on a real change means that setting the same value twice pushes nothing
                // to the parts and raises no second event.
                if (this.isActiveInterval != value)
                {
                    this.isActiveInterval = value;
                    // The LED, message and picture follow the active flag; the sound part is not
                    // updated by this setter.
                    this.Led.IsActive = value;
                    this.Message.IsActive = value;
                    this.Picture.IsActive = value;
                    this.OnActiveIntervalStateChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Gets the global settings.
        /// </summary>
        /// <value>The global settings.</value>
        internal MultiStateGlobalSettings GlobalSettings
        {
            get
            {
                // Walks two levels up: first to the interval collection, then to that collection's
                // own owner, which provides the GlobalSettings.
                return this.Owner.Owner.GlobalSettings;
            }
        }

        /// <summary>
        /// Gets the owner.
        /// </summary>
        /// <value>The owner.</value>
        internal MultiStateIntervals Owner
        {
            get
            {
                return m_Owner;
            }
        }

        #endregion

        #region Internal functions

        /// <summary>
        /// Updates the path info.
        /// </summary>
        internal void UpdatePathInfos()
        {
            // Only the picture and sound parts are asked to refresh their path info.
            m_MultiStatePicture.UpdatePathInfo();
            m_Sound.UpdatePathInfo();
        }

        /// <summary>
        /// Called when the state changed.
        /// </summary>
        /// <param name="value">Current value.</param>
        /// <param name="mode">Desired value conversion mode.</param>
        internal void OnValueChanged(double value, ValueConversionMode mode)
        {
        }

        /// <summary>
        /// Draws the specified e.
        /// </summary>
        /// <param name="e">The <see cref="System.Windows.Forms.PaintEventArgs"/> instance containing the event data.</param>
        internal void Draw(System.Windows.Forms.PaintEventArgs e)
        {
            // Painting order sets the stacking. The picture goes first, so the LED and then the
            // message are drawn over it where they overlap.
            m_MultiStatePicture.Draw(e);
            m_Led.Draw(e);
            m_Message.Draw(e);
        }

        #endregion

        #region Protected functions

        #region Register and unregister events

        /// <summary>
        /// Registers to the events.
        /// </summary>
        protected virtual void RegisterEvents()
        {
            // Each call adds one handler per part. Calling RegisterEvents again without
            // UnRegisterEvents would add duplicate handlers and forward each change twice.
            Led.PropertyChanged += new PropertyChangedEventHandler(Led_PropertyChanged);
            Message.PropertyChanged += new PropertyChangedEventHandler(Message_PropertyChanged);
        }

        /// <summary>
        /// Unregisters to the events.
        /// </summary>
        private void UnRegisterEvents()
        {
            // The null checks let this run from Dispose even when a part field is null.
            if (Led != null)
            {
                // Removing a freshly created delegate works because delegates compare equal when
                // their target and method match, so this detaches the handler added in
                // RegisterEvents.
                Led.PropertyChanged -= new PropertyChangedEventHandler(Led_PropertyChanged);
            }
            if (Message != null)
            {
                Message.PropertyChanged -= new PropertyChangedEventHandler(Message_PropertyChanged);
            }
        }
        #endregion

        /// <summary>
        /// Handles the PropertyChanged event of the Led control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void Led_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The LED's Color change is re-published under the name LedColor, so listeners on this
            // object see it as a property of the interval. Other LED properties are not forwarded.
            if (e.PropertyName == "Color")
            {
                OnPropertyChanged("LedColor");
            }
        }

        /// <summary>
        /// Handles the PropertyChanged event of the Message control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void Message_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only Text is forwarded, under its own name; color or other message changes raise
            // nothing here.
            if (e.PropertyName == "Text")
            {
                OnPropertyChanged(e.PropertyName);
            }
        }

        /// <summary>
        /// Called when [instrument loaded from file].
        /// </summary>
        internal virtual void InitializeFromReader(IntervalReader intervalReader)
        {
            // The as-cast yields null for any other reader type, and the block is then skipped.
            LEDIntervalReader ledIntervalReader = intervalReader as LEDIntervalReader;
            if (ledIntervalReader != null)
            {
                Led.Color = ledIntervalReader.Led.Color;
                Picture.InitializeFromReader(ledIntervalReader.Picture);
                // Runs after Picture.InitializeFromReader so that Picture.Enabled already reflects
                // the file data. The LED is enabled exactly when the picture is not: a file with
                // an enabled picture yields a disabled LED.
                Led.Enabled = !Picture.Enabled;
                Sound.InitializeFromReader(ledIntervalReader.Sound);
            }
            // This check is not an else branch, but LEDIntervalReader and MessageDataReader are
            // unrelated types, so at most one of the two blocks applies.
            MessageDataReader messageReader = intervalReader as MessageDataReader;
            if (messageReader != null)
            {
                Message.Text = messageReader.Text;
                Message.Color = messageReader.TextColor;
            }
        }
        #endregion

        #region Public functions

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Version tag 1 is written beside the data. The key names must match those read in the
            // protected constructor.
            info.AddValue("MultiStateIntervalBaseVersion", 1, typeof(int));
            info.AddValue("Led", m_Led, typeof(Led));
            info.AddValue("Message", m_Message, typeof(Message));
            info.AddValue("MultiStatePicture", m_MultiStatePicture, typeof(MultiStatePicture));
            info.AddValue("Sound", m_Sound, typeof(Sound));
            // The owner is serialized too, so the formatter carries the owning collection along
            // with the interval.
            info.AddValue("Owner", m_Owner, typeof(MultiStateIntervals));
        }

        #endregion

        #region Implementation of IViMultiStateIntervalBase

        [HelpID(503422976)]
        [LocalizableDisplayName("MULTISTATEDISPLAY_DISPLAYNAME_LED", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [LocalizableDescription("MULTISTATEDISPLAY_DESCRIPTION_LED", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        public Led Led
        {
            get { return m_Led; }
        }

        [HelpID(503422977)]
        [LocalizableDisplayName("MULTISTATEDISPLAY_DISPLAYNAME_MESSAGE", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [LocalizableDescription("MULTISTATEDISPLAY_DESCRIPTION_MESSAGE", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        public Message Message
        {
            get { return m_Message; }
        }

        [HelpID(503422978)]
        [LocalizableDisplayName("MULTISTATEDISPLAY_DISPLAYNAME_PICTURE", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [LocalizableDescription("MULTISTATEDISPLAY_DESCRIPTION_PICTURE", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        public MultiStatePicture Picture
        {
            get
            {
                return m_MultiStatePicture;
            }
        }

        [HelpID(503422979)]
        [LocalizableDisplayName("MULTISTATEDISPLAY_DISPLAYNAME_SOUND", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [LocalizableDescription("MULTISTATEDISPLAY_DESCRIPTION_SOUND", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        public Sound Sound
        {
            get { return m_Sound; }
        }

        #region Internal interface implementation
        /// <summary>
        /// This internal interface view hands out the parts directly, with no thread marshalling,
        /// automation flag or validity check. The public automation getters end by calling these.
        /// </summary>
        IViLed IMultiStateIntervalBaseInternal.Led
        {
            get { return this.Led; }
        }

        IViMessage IMultiStateIntervalBaseInternal.Message
        {
            get { return this.Message; }
        }

        IViMultiStatePicture IMultiStateIntervalBaseInternal.Picture
        {
            get { return this.Picture; }
        }

        IViSound IMultiStateIntervalBaseInternal.Sound
        {
            get { return this.Sound; }
        }
        #endregion
 
        #region Public automation members
        IViSound IViMultiStateIntervalBase.Sound
        {
            get
            {
                // When called off the invoker's thread, the getter wraps itself in a delegate and
                // runs it through the invoker. The invoker re-enters this same getter on the right
                // thread, where InvokeRequired is false, so the remaining steps execute there.
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<IViSound> call = delegate()
                      {
                          return ((IViMultiStateIntervalBase)this).Sound;
                      };
                    return m_STAInvoker.Call<IViSound>(call);
                }

                // The AutomationFlag lives for the span of the lookup and is disposed by the using
                // block on both the return path and the throw path.
                using (new AutomationFlag(true))
                {
                    if (Owner.IsValid)
                    {
                        return ((IMultiStateIntervalBaseInternal)this).Sound;
                    }
                    else
                    {
                        // When the owning collection is no longer valid, COM callers get a
                        // COMException instead of a part.
                        throw new COMException("Object is invalid.");
                    }
                }
            }
        }

        /// <summary>
        /// Same steps as the Sound getter: marshal if needed, set the automation flag, check the
        /// owner, then return the part through the internal interface.
        /// </summary>
        IViMultiStatePicture IViMultiStateIntervalBase.Picture
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<IViMultiStatePicture> call = delegate()
                      {
                          return ((IViMultiStateIntervalBase)this).Picture;
                      };
                    return m_STAInvoker.Call<IViMultiStatePicture>(call);
                }

                using (new AutomationFlag(true))
                {
                    if (Owner.IsValid)
                    {
                        return ((IMultiStateIntervalBaseInternal)this).Picture;
                    }
                    else
                    {
                        throw new COMException("Object is invalid.");
                    }
                }
            }
        }

        /// <summary>
        /// Follows the Sound getter's steps, returning the LED instead.
        /// </summary>
        IViLed IViMultiStateIntervalBase.Led
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<IViLed> call = delegate()
                      {
                          return ((IViMultiStateIntervalBase)this).Led;
                      };
                    return m_STAInvoker.Call<IViLed>(call);
                }

                using (new AutomationFlag(true))
                {
                    if (Owner.IsValid)
                    {
                        return ((IMultiStateIntervalBaseInternal)this).Led;
                    }
                    else
                    {
                        throw new COMException("Object is invalid.");
                    }
                }
            }
        }

        /// <summary>
        /// Follows the Sound getter's steps, returning the message part.
        /// </summary>
        IViMessage IViMultiStateIntervalBase.Message
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<IViMessage> call = delegate()
                      {
                          return ((IViMultiStateIntervalBase)this).Message;
                      };
                    return m_STAInvoker.Call<IViMessage>(call);
                }

                using (new AutomationFlag(true))
                {
                    if (Owner.IsValid)
                    {
                        return ((IMultiStateIntervalBaseInternal)this).Message;
                    }
                    else
                    {
                        throw new COMException("Object is invalid.");
                    }
                }
            }
        }
 
        #endregion
        #endregion

        #region Value changed event handling

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Called when [property changed].
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        internal void OnPropertyChanged(string propertyName)
        {
            // Raised with this object as sender; does nothing when no handler is attached.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region IDeserializationCallback Members
        /// <summary>
        /// Implemented by classes that need to do additional work upon completion of deserialization.
        /// </summary>
        /// <param name="sender">The source of the deserialization callback.</param>
        public void OnDeserialization(object sender)
        {
            // The formatter calls this after the whole object graph is deserialized, when the LED
            // and message instances are complete, so the forwarding of their property changes is
            // attached here.
            RegisterEvents();
        }
        #endregion
    }
}
