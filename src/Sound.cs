/*
 * Sound holds one sound setting of a multi-state display: an enabled flag, a file path and a
 * looping flag. In embedded mode, the file's bytes are kept in memory and written to a temporary
 * .wav file, and Play prefers that file. Every public setter asks the operating element to update
 * the sound to play, marks the instrument modified and raises PropertyChanged. The COM-facing
 * IViSound members marshal through m_STAInvoker, set an AutomationFlag, check that the owner is
 * valid and route through ISoundInternal to the same public properties. Version 2 serialization
 * stores the bytes, and deserialization writes them back to a new temporary file.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Media;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Windows.Forms;
using torneTec.Common;
using torneTec.Common.Automation;
using torneTec.Common.Automation.Enums;
using torneTec.Common.Interop.Win32Native;
using torneTec.Visualization.Instruments.MFCDeserialization;
using torneTec.Visualization.Layouter;
using torneTec.Visualization.PropertyGrid;
using torneTec.Visualization.Instruments.Properties;
using torneTec.Visualization.Automation;
using torneTec.Visualization.Automation.Internal;

namespace torneTec.Visualization.Instruments
{
	/// <summary>
	///	Represents a sound of the MultiState Display instrument.
    /// </summary>
	[ComVisible(true),
	ClassInterface(ClassInterfaceType.None),
    ComDefaultInterface(typeof(IViSound))]
    [TypeConverter(typeof(ExpandableObjectConverter)), Serializable()]
    public class Sound : IViSound, ISoundInternal, ISerializable, System.ComponentModel.INotifyPropertyChanged
	{
        #region Member variables

        // To call automation methods from within the GUI thread make use of m_STAInvoker.
        // If functions are called via the COM interface m_STAInvoker is used automatically.
        private STAInvoker m_STAInvoker = new STAInvoker();

        /// <summary>
        /// Holds the stored flag only. The Enabled getter also returns false outside custom display
        /// mode.
        /// </summary>
        private bool m_Enabled;
        /// <summary>
        /// For an embedded sound, SaveBinarySoundStream repoints this field to the temporary .wav
        /// file, so it can differ from the path the user chose.
        /// </summary>
        private string m_Path = string.Empty;
        private bool m_PlayContinuous;

        /// <summary>
        /// Start of the owner chain: m_Owner.Owner.Owner is the operating element, and one level
        /// further up is the instrument root.
        /// </summary>
        private MultiStateIntervalBase m_Owner;

        // Properties for embedding sound data

        private bool m_Embedded = true;
        /// <summary>
        /// Bytes of the embedded sound file. The field stays null until a file is read. It is
        /// written and read only by version 2 serialization.
        /// </summary>
        private byte[] m_BinarySoundStream = null;

        /// <summary>
        /// Set only by SaveBinarySoundStream, and then equal to m_Path. It is cleared when the
        /// temporary file is deleted or when the path changes.
        /// </summary>
        private string m_TemporaryPath = string.Empty;
        /// <summary>
        /// File name part of the last path that was set. For example, C:\Sounds\alarm.wav gives
        /// alarm.wav. Path returns this value while embedding is on.
        /// </summary>
        private string m_EmbeddedFileName = string.Empty;

        /// <summary>
        /// Set when SoundPlayer.Play throws. The Path setter shows this error, clears it and resets
        /// the path.
        /// </summary>
        private string m_LastError = string.Empty;

        /// <summary>
        /// Backing delegate for the custom PropertyChanged event. The add and remove accessors
        /// change it under a lock.
        /// </summary>
        private System.ComponentModel.PropertyChangedEventHandler m_PropertyChanged;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Sound"/> class.
        /// </summary>
        public Sound(MultiStateIntervalBase owner)
		{
			// All other fields keep their initializers: embedding is on, the strings are empty,
			// and the flags are false.
			m_Owner = owner;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Sound"/> class that is
        /// serialized with the specified <see cref="SerializationInfo"/> and <see cref="StreamingContext"/>.
        /// </summary>
        /// <param name="info">The object that contains the data.</param>
        /// <param name="context">The context.</param>
        public Sound(SerializationInfo info, StreamingContext context)
        {
            // Make sure all member variables are initialized before any callback functions
            // like OnActiveStateChanged are called in deserialization (see below)
            m_STAInvoker = new STAInvoker();
            m_Path = string.Empty;
            m_Embedded = true;
            m_TemporaryPath = string.Empty;
            m_EmbeddedFileName = string.Empty;
            m_LastError = string.Empty;

            // The version decides which keys are read. A version other than 1 or 2 matches no
            // case, so the fields keep the defaults set above and m_Owner stays null.
            int version = info.GetInt32("SoundVersion");

            switch (version)
            {
                // A version 1 layout has no embedded bytes, so only the stored path is registered
                // as an external file.
                case 1:
                    {
                        m_Enabled = info.GetBoolean("Enabled");
                        m_Path = info.GetString("Path");
                        
                        // Register path of instrument related file
                        InstrumentRelatedFileManagerAccess.Register(ref m_Path);

                        // Keys are read by name, so their order does not matter. The owner comes
                        // back as the serialized owner object.
                        m_PlayContinuous = info.GetBoolean("PlayContinuous");

                        m_Owner = (MultiStateIntervalBase)info.GetValue("Owner", typeof(MultiStateIntervalBase));

                        // Embedding is not implemented
                    }
                    break;
                case 2:
                    {
                        // A version 2 layout has the same first four values as version 1, but the
                        // path is registered only when the sound is not embedded.
                        m_Enabled = info.GetBoolean("Enabled");
                        m_Path = info.GetString("Path");
                        m_PlayContinuous = info.GetBoolean("PlayContinuous");
                        m_Owner = (MultiStateIntervalBase)info.GetValue("Owner", typeof(MultiStateIntervalBase));
                        // New in version 2

                        m_BinarySoundStream = (byte[])info.GetValue("BinarySoundStream", typeof(byte[]));
                        m_EmbeddedFileName = info.GetString("EmbeddedFileName");
                        // This must be read before SaveBinarySoundStream runs, because that method
                        // checks Embedded, which reads this field.
                        m_Embedded = info.GetBoolean("Embedded");

                        // An embedded sound gets a new temporary .wav file written from the stored
                        // bytes, and m_Path is repointed to that file. If no bytes were stored,
                        // nothing is written and m_Path keeps the saved value.
                        if (m_Embedded)
                        {
                            SaveBinarySoundStream();
                        }
                        else
                        {
                            // Register path of instrument related file
                            InstrumentRelatedFileManagerAccess.Register(ref m_Path);
                        }
                    }
                    break;
            }
        }

        #endregion

        #region ISerializable members

        /// <summary>
        /// Populates a <see cref="SerializationInfo"/> with the data needed to serialize the target object.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo"/> to populate with data.</param>
        /// <param name="context">The destination for this serialization.</param>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Always writes version 2. The deserializing constructor reads versions 1 and 2.
            info.AddValue("SoundVersion", 2, typeof(int));

            info.AddValue("Enabled", m_Enabled);
            
            // Save as relative file path (for portability between computers or when the parent directory is moved or renamed.
            string path = m_Path;
            
            // OpElt is null when the owner chain cannot be walked. In that case the path is saved
            // exactly as held, without conversion to a relative path.
            if (this.OpElt != null)
            {
                path = PathConversionHelper.GetPathForSaving(this.OpElt.WorkingRoot, m_Path);
            }

            info.AddValue("Path", path);

            info.AddValue("PlayContinuous", m_PlayContinuous);
            info.AddValue("Owner", m_Owner, typeof(MultiStateIntervalBase));

            // For embedded sounds the bytes are read back from the current file before saving, so
            // the saved layout holds its current content.
            if (m_Embedded)
            {
                LoadBinarySoundStream();
            }

            // New in version 2
            info.AddValue("BinarySoundStream", m_BinarySoundStream, typeof(byte[]));

            info.AddValue("EmbeddedFileName", m_EmbeddedFileName, typeof(string));
            info.AddValue("Embedded", m_Embedded, typeof(bool));
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Initializes from the <see cref="SoundReader"/> from the given instrument element reader.
        /// </summary>
        /// <param name="soundReader">The sound reader from the given instrument element reader.</param>
        internal void InitializeFromReader(SoundReader soundReader)
        {
            // A null reader leaves the sound unchanged. Assigning through the properties means
            // each changed value updates the sound, marks the instrument modified and raises
            // PropertyChanged. Path is set last, so with embedding on its bytes are read from the
            // path the reader supplies.
            if (soundReader != null)
            {
                this.Enabled = soundReader.Enabled;
                this.PlayContinous = soundReader.PlayContinous;
                this.Path = soundReader.Path;
            }
        }

        #endregion

        #region Internal properties

        /// <summary>
        /// Gets the owner of this sound.
        /// </summary>
        /// <value>The owner.</value>
        private MultiStateIntervalBase Owner
        {
            get
            {
                return m_Owner;
            }
        }

        /// <summary>
        /// Gets the operating element.
        /// </summary>
        /// <value>The op elt.</value>
        private MultiStateDisplayOpElt OpElt
        {
            get
            {
                MultiStateDisplayOpElt opElt = null;

                try
                {
                    // Any exception while walking the chain, such as a missing owner, makes the
                    // result null.
                    opElt = m_Owner.Owner.Owner;
                }
                catch (Exception)
                {
                }

                return opElt;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the instrument is active.
        /// </summary>
        /// <value>
        /// true if the instrument is active; otherwise false.
        /// </value>
        private bool InstrumentActive
        {
            get
            {
                // The result defaults to true, so a chain that cannot be walked counts as active.
                bool result = true;

                try
                {
                    // If the owner is not an InstrumentCore, the cast throws and the default true
                    // is kept.
                    result = ((InstrumentCore)this.OpElt.Owner).IsActive;
                }
                catch (Exception)
                {
                }

                return result;
            }
        }

        #endregion

        #region Internal methods

        /// <summary>
        /// Gets the properties as string.
        /// </summary>
        /// <returns>The properties as a string.</returns>
        internal string GetPropertiesAsString()
        {
            // The result has three comma-separated fields. For example, an enabled sound at a
            // given path that does not loop gives "1,<saved path>,0". OpElt is dereferenced
            // without a null check, so the operating element must be reachable.
            string s = m_Enabled ? "1" : "0";

            s += "," + PathConversionHelper.GetPathForSaving(this.OpElt.WorkingRoot, m_Path);
            s += "," + (m_PlayContinuous ? "1" : "0");

            return s;
        }

        /// <summary>
        /// Sets the properties as a string.
        /// </summary>
        /// <param name="tokens">The tokens.</param>
        /// <returns>true if the properties could be set.</returns>
        internal bool SetPropertiesAsString(string[] tokens)
        {
            bool result = false;

            try
            {
                // Each flag is parsed as an integer and then converted, so any nonzero value means
                // true. For example, ["1","a.wav","x"] sets Enabled and Path and then fails on the
                // third token. The method then returns false with the first two values already
                // applied. Too few tokens also ends in false.
                this.Enabled = Convert.ToBoolean(Convert.ToInt32(tokens[0]));
                this.Path = tokens[1];
                this.PlayContinous = Convert.ToBoolean(Convert.ToInt32(tokens[2]));

                result = true;
            }
            catch (Exception)
            {
            }

            return result;
        }

        #endregion

        #region Private methods

        private void FirePropertyChanged(string propertyName)
        {
            if (m_PropertyChanged != null)
            {
                m_PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        private void SetModified()
        {
            // Nothing is marked when the operating element cannot be reached.
            if (this.OpElt != null)
            {
                this.OpElt.Owner.SetModified();
            }
        }

        /// <summary>
        /// Updates the path.
        /// </summary>
        internal void UpdatePathInfo()
        {
            // Has the same effect as UpdateSound, which repeats the null check.
            if (this.OpElt != null)
            {
                UpdateSound();
            }
        }

        /// <summary>
        /// Update the sound to play
        /// </summary>
        private void UpdateSound()
        {
            if (this.OpElt != null)
            {
                // The operating element re-chooses which sound to play, so every property change
                // takes effect at once.
                this.OpElt.UpdateSoundToPlay();
            }
        }

        /// <summary>
        /// Plays this instance.
        /// </summary>
        /// <param name="soundPlayer">The sound player.</param>
        /// <returns>True if play was called successfully; False otherwise.</returns>
        internal bool Play(SoundPlayer soundPlayer)
        {
            // Use path with temp.path only if it exists

            // Temp path is the preferred (EMBEDDED) source for the sound.
            string soundToPlay = m_Path;

            // m_TemporaryPath may be empty even when m_Embeded == true.
            // But if m_TemporaryPath is not empty it is necessarily referring to the
            // sound data that was embedded. Thus it needs to be preferred.
            if (!string.IsNullOrEmpty(m_TemporaryPath))
            {
                // The temporary copy exists only after SaveBinarySoundStream wrote the bytes, so
                // it reflects the embedded data.
                soundToPlay = m_TemporaryPath;
            }

            bool result = false;

            // Returns false without touching the player when there is no player, playback is not
            // allowed or the file is missing. CanPlaySound dereferences OpElt, so it throws when
            // the operating element cannot be reached.
            if (soundPlayer != null && CanPlaySound() && File.Exists(soundToPlay))
            {
                soundPlayer.SoundLocation = soundToPlay;

                if (this.PlayContinous)
                {
                    // Looping playback is not wrapped in the try below, so its exceptions reach
                    // the caller.
                    soundPlayer.PlayLooping();
                }
                else
                {
                    try
                    {
                        // Only this branch records a failure in m_LastError. The Path setter later
                        // shows the message and clears it.
                        soundPlayer.Play();
                    }
                    catch (Exception ex)
                    {
                        // In case the os's sound card is disabled and the error message disturbes playback of further sounds
                        m_LastError = ex.Message;
                    }
                }

                // True means playback was requested, even when Play threw and the error was
                // stored.
                result = true;
            }

            return result;
        }

        #region BinaryStreamHandling

        private void SaveBinarySoundStream()
        {
            // With embedding off, or with no bytes or empty bytes, nothing is written and
            // m_TemporaryPath keeps its value.
            if (this.Embedded && m_BinarySoundStream != null && m_BinarySoundStream.Length > 0)
            {
                // The previous temporary file is deleted first, so each save leaves only one
                // temporary file behind.
                ClearTemporaryFile();

                // Example: a temp file name such as tmpA1.tmp becomes tmpA1.wav in the temp
                // folder. The .tmp file created by GetTempFileName is deleted.
                string temporaryFile = System.IO.Path.GetTempFileName();
                // Combine returns its second argument unchanged when that argument is absolute,
                // and GetTempFileName returns an absolute path. The result is therefore the
                // temporary file's own path with a .wav extension.
                m_Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.ChangeExtension(temporaryFile, "wav"));
                // Only the placeholder .tmp file is removed. The .wav file is created by OpenWrite
                // below.
                File.Delete(temporaryFile);

                // Avoid problems if back update to Enabled is called
                // when setting path in LoadBinarySoundStream
                m_TemporaryPath = m_Path;

                // The file is new here, so OpenWrite creating it leaves no stale trailing bytes.
                using (FileStream file = File.OpenWrite(m_Path))
                {
                    using (BinaryWriter writer = new BinaryWriter(file))
                    {
                        writer.Write(m_BinarySoundStream);
                    }
                }
            }
        }

        private void LoadBinarySoundStream()
        {
            // A missing file leaves m_BinarySoundStream as it was. Otherwise the whole file is
            // read, and the length is cast to int.
            if (File.Exists(m_Path))
            {
                using (FileStream file = File.OpenRead(m_Path))
                {
                    using (BinaryReader reader = new BinaryReader(file))
                    {
                        m_BinarySoundStream = reader.ReadBytes((int)reader.BaseStream.Length);
                    }
                }
            }
        }

        private void ClearTemporaryFile()
        {
            // The temporary file is deleted only while embedding is on. When embedding is off, the
            // file and m_TemporaryPath are kept.
            if (this.Embedded && !string.IsNullOrEmpty(m_TemporaryPath) && File.Exists(m_TemporaryPath))
            {
                File.Delete(m_TemporaryPath);
                m_TemporaryPath = string.Empty;
            }
        }
        #endregion

        /// <summary>
        /// Determines whether this instance can play the sound.
        /// </summary>
        /// <returns>True if this instance can play the sound; False otherwise.</returns>
        private bool CanPlaySound()
        {
            bool canPlay = true;

            // Sound plays only when it is enabled in custom display mode, the instrument is active,
            // the variable manager is enabled and has a value. This throws if the operating
            // element cannot be reached.
            if (!this.Enabled || !((InstrumentCore)this.OpElt.Owner).IsActive || 
                !this.OpElt.VariableManager.Enabled ||
                this.OpElt.VariableManagerHasNoValue)
            {
                canPlay = false;
            }

            return canPlay;
        }

        #endregion

        #region Public IViSound members

        #region Enabled

        /// <summary>
        /// Path, PlayContinous and Embedded carry DependencyBinding with the same identifier that
        /// this property declares as DependencyMaster.
        /// </summary>
        [
        SortOrder(100),
        LocalizableDescription("MULTISTATEDISPLAY_DESCRIPTION_SOUNDENABLED", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument"),
        LocalizableDisplayName("MULTISTATEDISPLAY_DISPLAYNAME_SOUNDENABLED", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument"),
        DependencyMaster("93C7221E-F16F-4276-B14C-E5CCAFE84844"),
        HelpID(503423008)
        ]
        public bool Enabled
        {
            get
            {
                bool enabled = m_Enabled;

                // For example, with m_Enabled true and any display mode other than custom, the
                // getter returns false. OpElt is dereferenced unchecked, so this throws when the
                // operating element cannot be reached.
                if (this.OpElt.DisplayMode != MultiStateDisplayModeConstants.MultiStateDisplayModeCustom)
                {
                    enabled = false;
                }

                return enabled;
            }
            set
            {
                // The setter compares against the stored flag, not the getter. Setting true
                // outside custom mode is stored, but it reads back false until the mode is custom.
                if (m_Enabled != value)
                {
                    m_Enabled = value;

                    // The sound is updated first so the operating element sees the new value. Then
                    // the instrument is marked modified and listeners are notified.
                    UpdateSound();
                    SetModified();

                    FirePropertyChanged("Enabled");
                }
            }
        }

        bool IViSound.Enabled
        {
            get
            {
                // Off the required thread, this getter is called again through m_STAInvoker, and
                // its result is returned.
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<bool> getterDelegate = new STAInvoker.STACallWrapper<bool>(() => ((IViSound)this).Enabled);
                    return m_STAInvoker.Call(getterDelegate);
                }
                else
                {
                    // The flag is set for the length of the call. The Path setter checks
                    // AutomationFlag.IsAutomated, so a message box is not shown during automation.
                    using (new AutomationFlag(true))
                    {
                        // If the owner is no longer valid, a COM caller receives a COMException
                        // instead of a value.
                        if (this.Owner.IsValid)
                        {
                            return ((ISoundInternal)this).Enabled;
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
                if (m_STAInvoker.InvokeRequired)
                {
                    // Same marshaling as the getter. The lambda assigns through IViSound again, so
                    // the direct branch runs on the invoker's thread.
                    STAInvoker.STACallWrapperVoid<bool> setterDelegate = new STAInvoker.STACallWrapperVoid<bool>(v => ((IViSound)this).Enabled = v);
                    m_STAInvoker.Call(setterDelegate, value);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (this.Owner.IsValid)
                        {
                            ((ISoundInternal)this).Enabled = value;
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

        #region Path

        [
        SortOrder(90),
        LocalizableDescription("MULTISTATEDISPLAY_DESCRIPTION_PATH", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument"),
        LocalizableDisplayName("MULTISTATEDISPLAY_DISPLAYNAME_PATH", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument"),
        Editor(typeof(WaveFileDialogUITypeEditor), typeof(UITypeEditor)),
        HelpID(503423009),
        DependencyBinding("93C7221E-F16F-4276-B14C-E5CCAFE84844", true)
        ]
        public string Path
        {
            get
            {
                // While embedding is on, only the file name is returned, for example alarm.wav,
                // and never the temporary path held in m_Path.
                if (m_Embedded)
                {
                    return m_EmbeddedFileName;
                }

                return m_Path;
            }
            set
            {
                // Resetting the bytes and the temporary copy first makes sure stale data is neither
                // written nor played if the new file cannot be read.
                if (m_Path == null || !m_Path.Equals(value))
                {
                    // The old bytes and the temporary file are dropped before the new path is
                    // taken.
                    m_BinarySoundStream = null;
                    ClearTemporaryFile();
                    m_TemporaryPath = string.Empty;
                    m_Path = value;
                    m_EmbeddedFileName = System.IO.Path.GetFileName(m_Path);

                    if (m_Embedded)
                    {
                        // The bytes are read from the new path and written to a new temporary
                        // file, which becomes m_Path. If the file is missing, nothing is loaded or
                        // saved and m_Path keeps the value that was assigned.
                        LoadBinarySoundStream();
                        SaveBinarySoundStream();
                    }

                    // Register path of instrument related file
                    if (this.Instrument != null && this.Instrument.InstrumentContainer != null && this.Instrument.InstrumentContainer.GetClient() != null)
                    {
                        // Register takes m_Path by ref and may change it. The container's client
                        // is passed when the whole chain to it exists.
                        InstrumentRelatedFileManagerAccess.Register(ref m_Path, this.Instrument.InstrumentContainer.GetClient());
                    }
                    else
                    {
                        InstrumentRelatedFileManagerAccess.Register(ref m_Path);
                    }

                    // The operating element re-selects the sound, which can leave an error in
                    // m_LastError.
                    UpdateSound();

                    // When an error was stored, it is shown unless automated and then cleared. The
                    // path is reset by calling this setter again with an empty string. That nested
                    // call does its own update, SetModified and notification before this call
                    // continues with its own.
                    if (!string.IsNullOrEmpty(m_LastError))
                    {
                        if (!AutomationFlag.IsAutomated)
                        {
                            MessageBox.Show(m_LastError, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        }

                        m_LastError = string.Empty;
                        this.Path = string.Empty;
                    }

                    // Marking the instrument modified and notifying happen for every change of
                    // value, including one that was reset above.
                    SetModified();

                    FirePropertyChanged("Path");
                }
            }
        }

        string IViSound.Path
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // Same marshaling pattern as IViSound.Enabled, with the path as the value.
                    STAInvoker.STACallWrapper<String> getterDelegate = new STAInvoker.STACallWrapper<string>(() => ((IViSound)this).Path);
                    return m_STAInvoker.Call(getterDelegate);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (this.Owner.IsValid)
                        {
                            // The path comes from the public Path getter, so while embedding is on
                            // the file name is returned.
                            return ((ISoundInternal)this).Path;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<String> setterDelegate = new STAInvoker.STACallWrapperVoid<string>(v => ((IViSound)this).Path = v);
                    m_STAInvoker.Call(setterDelegate, value);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (this.Owner.IsValid)
                        {
                            ((ISoundInternal)this).Path = value;
                        }
                        else
                        {
                            throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        private InstrumentRoot Instrument
        {
            get
            {
                // Walks four owner levels with no exception handling, unlike OpElt, so a break in
                // the chain throws.
                return this.Owner.Owner.Owner.Owner;
            }
        }

        #endregion

        #region ContinuousPlay

        [
        SortOrder(80),
        LocalizableDescription("MULTISTATEDISPLAY_DESCRIPTION_PLAYCONTINOUS", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument"),
        LocalizableDisplayName("MULTISTATEDISPLAY_DISPLAYNAME_PLAYCONTINOUS", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument"),
        DependencyBinding("93C7221E-F16F-4276-B14C-E5CCAFE84844", true),
        HelpID(503423010)
        ]
        public bool PlayContinous
        {
            get
            {
                return m_PlayContinuous;
            }
            set
            {
                // Only a real change updates the sound, marks the instrument modified and notifies
                // listeners.
                if (m_PlayContinuous != value)
                {
                    m_PlayContinuous = value;

                    UpdateSound();
                    SetModified();

                    FirePropertyChanged("PlayContinous");
                }
            }
        }

        bool IViSound.ContinuousPlay
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // Same marshaling pattern as IViSound.Enabled. The COM name ContinuousPlay
                    // maps to PlayContinous.
                    STAInvoker.STACallWrapper<bool> getterDelegate = new STAInvoker.STACallWrapper<bool>(() => ((IViSound)this).ContinuousPlay);
                    return m_STAInvoker.Call(getterDelegate);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
						if (this.Owner.IsValid)
						{
							return ((ISoundInternal)this).ContinuousPlay;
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
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<bool> setterDelegate = new STAInvoker.STACallWrapperVoid<bool>(v => ((IViSound)this).ContinuousPlay = v);
                    m_STAInvoker.Call(setterDelegate, value);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (this.Owner.IsValid)
                        {
                            ((ISoundInternal)this).ContinuousPlay = value;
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

        #region Embedded

        public event EventHandler EmbeddedChanged;

        /// <summary>
        /// Raised from the Embedded setter after the temporary file has been written, before the
        /// sound is updated.
        /// </summary>
        internal void OnEmbeddedChanged(EventArgs e)
        {
            if (EmbeddedChanged != null)
                EmbeddedChanged(this, e);
        }

        [SortOrder(-1000), DependencyBinding("93C7221E-F16F-4276-B14C-E5CCAFE84844", true), LocalizableDescription("MULTISTATEDISPLAY_DESCRIPTION_Embedded", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument"),
        LocalizableDisplayName("MULTISTATEDISPLAY_DISPLAYNAME_Embedded", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument"), HelpID(503423050)]
        public bool Embedded
        {
            get
            {
                return m_Embedded;
            }

            set
            {
                if (m_Embedded != value)
                {
                    m_Embedded = value;

                    // Turning embedding on reads the current path's file and writes its temporary
                    // copy. Turning it off keeps m_Path and m_TemporaryPath as they are.
                    if (m_Embedded)
                    {
                        LoadBinarySoundStream();
                        SaveBinarySoundStream();
                    }

                    OnEmbeddedChanged(EventArgs.Empty);

                    // Unlike the other setters, this one does not call SetModified.
                    this.UpdateSound();

                    FirePropertyChanged("Embedded");
                    // Path is notified as well, because its getter switches between the file name
                    // and m_Path with this flag.
                    FirePropertyChanged("Path");
                }
            }
        }

        bool IViSound.Embedded
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // Same marshaling pattern as IViSound.Enabled, with the embedding flag as the
                    // value.
                    STAInvoker.STACallWrapper<bool> getterDelegate = new STAInvoker.STACallWrapper<bool>(() => ((IViSound)this).Embedded);
                    return m_STAInvoker.Call(getterDelegate);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (this.Owner.IsValid)
                        {
                            return ((ISoundInternal)this).Embedded;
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
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<bool> setterDelegate = new STAInvoker.STACallWrapperVoid<bool>(v => ((IViSound)this).Embedded = v);
                    m_STAInvoker.Call(setterDelegate, value);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (this.Owner.IsValid)
                        {
                            ((ISoundInternal)this).Embedded = value;
                        }
                        else
                        {
                            throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each ISoundInternal member forwards to the public property. COM calls therefore run the
        /// same update, modified and notification steps as the property grid.
        /// </summary>
        bool ISoundInternal.Enabled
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

        /// <summary>
        /// The getter returns the public Path, so embedding changes what is returned. The setter
        /// runs the full Path setter, including the error reset.
        /// </summary>
        string ISoundInternal.Path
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

        /// <summary>
        /// Maps the interface name ContinuousPlay to the PlayContinous property.
        /// </summary>
        bool ISoundInternal.ContinuousPlay
        {
            get
            {
                return this.PlayContinous;
            }
            set
            {
                this.PlayContinous = value;
            }
        }

        /// <summary>
        /// Forwards to Embedded, which loads and writes the temporary copy when embedding is turned
        /// on.
        /// </summary>
        bool ISoundInternal.Embedded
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
        #endregion

        #endregion

        #region INotifyPropertyChanged Members

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                // A lock on this instance keeps a concurrent add and remove from losing a handler.
                // FirePropertyChanged reads the delegate without the lock.
                lock (this)
                {
                    m_PropertyChanged += value;
                }
            }
            remove
            {
                lock (this)
                {
                    m_PropertyChanged -= value;
                }
            }
        }
        #endregion
    }
}
