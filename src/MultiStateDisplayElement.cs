using System;
using System.Drawing;
using System.Runtime.Serialization;
using torneTec.Common;
using torneTec.Visualization.PropertyGrid;
using torneTec.Visualization.Instruments.Properties;
using System.ComponentModel;
using torneTec.Visualization.Layouter;

namespace torneTec.Visualization.Instruments
{
    /// <summary>
    /// Base class of the elements of the MultiState Display instrument.
    /// </summary>
    [Serializable]
    public class MultiStateDisplayElement : ISerializable, INotifyPropertyChanged, IDisposable
    {
        #region Events

        public event EventHandler ActiveStateChanged;

        #endregion
        #region Member variables
        // MFC: MsgElement

        private MultiStateIntervalBase m_Owner;
        private bool m_IsActive;

        #endregion

        #region Constructors and destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MultiStateDisplayElement"/> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        internal MultiStateDisplayElement(MultiStateIntervalBase owner)
        {
            this.m_Owner = owner;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MultiStateDisplayElement"/> class
        /// that is serialized with the specified <see cref="SerializationInfo"/> and <see cref="StreamingContext"/>.
        /// </summary>
        /// <param name="info">The object that contains the data.</param>
        /// <param name="context">The context.</param>
        protected MultiStateDisplayElement(SerializationInfo info, StreamingContext context)
        {
            // Only the owner is restored here. The active flag and the event handlers start at
            // their defaults.
            m_Owner = (MultiStateIntervalBase)info.GetValue("Owner", typeof(MultiStateIntervalBase));
        }

        /// <summary>
        /// Releases unmanaged resources and performs other cleanup operations before the
        /// <see cref="MultiStateDisplayElement"/> is reclaimed by garbage collection.
        /// </summary>
        ~MultiStateDisplayElement()
        {
            this.Dispose(false);
        }

        #endregion

        #region Other Methods and Properties

        /// <summary>
        /// The event fires only when IsActive really changes, never for a repeated value.
        /// </summary>
        internal virtual void OnActiveStateChanged(Object sender, EventArgs e)
        {
            if (ActiveStateChanged != null)
                ActiveStateChanged(this, EventArgs.Empty);
        }

        #endregion

        #region Public properties

        [System.ComponentModel.Browsable(false)]
        public bool IsActive
        {
            get
            {
                return m_IsActive;
            }
            set
            {
                if (m_IsActive != value)
                {
                    m_IsActive = value;
                    OnActiveStateChanged(this, EventArgs.Empty);
                }
            }
        }

        #endregion

        #region Protected properties

        /// <summary>
        /// Gets the operating element.
        /// </summary>
        /// <value>The op elt.</value>
        protected MultiStateDisplayOpElt OpElt
        {
            get
            {
                MultiStateDisplayOpElt opElt = null;

                // Returns null when any link of the owner chain is missing.
                try
                {
                    opElt = m_Owner.Owner.Owner;
                }
                catch (Exception)
                {
                }

                return opElt;
            }
        }

        protected InstrumentRoot Instrument
        {
            get
            {
                InstrumentRoot root = null;

                // Null when OpElt is null or has no owner, so callers must check for null.
                try
                {
                    root = this.OpElt.Owner;
                }
                catch (Exception)
                {
                }

                return root;
            }
        }

        /// <summary>
        /// Gets the owner of this <see cref="MultiStateDisplayElement">MultiStateDisplayElement</see>
        /// </summary>
        /// <value>The owner.</value>
        protected MultiStateIntervalBase Owner
        {
            get
            {
                return m_Owner;
            }
        }

        /// <summary>
        /// Gets the global settings.
        /// </summary>
        /// <value>The global settings.</value>
        protected MultiStateGlobalSettings GlobalSettings
        {
            get
            {
                // This throws if the element has no owner.
                return m_Owner.GlobalSettings;
            }
        }


        #endregion

        #region IDisposable Members

        /// <summary>
        /// Performs application-defined tasks associated with freeing, 
        /// releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The lock and flag make Dispose idempotent. Later calls and the finalizer do nothing once
        /// it has run.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            lock (this)
            {
                if (this.disposed)
                {
                    return;
                }

                // The flag is cleared without raising ActiveStateChanged, so subscribers get no
                // notice on dispose.
                m_IsActive = false;
                this.disposed = true;
            }
        }
        #endregion
        private bool disposed = false;

        #region ISerializable Members

        /// <summary>
        /// Populates a <see cref="SerializationInfo"/> with the data needed to serialize the target object.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo"/> to populate with data.</param>
        /// <param name="context">The destination for this serialization.</param>
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The version key is written for derived readers. The base deserializing constructor
            // does not read it.
            info.AddValue("MultiStateDisplayElementVersion", 1);
            info.AddValue("Owner", m_Owner, typeof(MultiStateIntervalBase));
        }
        #endregion

        #region INotifyPropertyChanged Members
        /// <summary>
        /// Called when [property changed].
        /// Called from derived classes
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Sets the modified.
        /// </summary>
        protected void SetModified()
        {
            InstrumentRoot instrument = this.Instrument;

            if (instrument != null)
            {
                instrument.SetModified();
            }
        }

        protected void Invalidate(Rectangle bounds)
        {
            MultiStateDisplayOpElt opElt = this.OpElt;
            if (opElt != null)
            {
                opElt.Invalidate(bounds);
            }
        }

        #endregion
    }
}
