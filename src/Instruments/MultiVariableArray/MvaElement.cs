using System;
using System.Runtime.Serialization;
using System.Windows.Forms;

namespace torneTec.Visualization.Instruments.MultiVariableArray
{
    /// <summary>
    /// Base class for elements that can be part of an instance of <see cref="MultiVarArray"/>. 
    /// </summary>
    [Serializable()]
    public class MvaElement : MarshalByRefObject, ISerializable, IDeserializationCallback, IDisposable, IConfigurable
    {
        #region Construction

        public MvaElement(MultiVarArray variableArray)
        {
            VariableArray = variableArray;
        }

        #endregion

        #region Serialization and deserialization

        /// <summary>
        ///  Needed for binary deserialzation.
        /// </summary>
        /// <param name="info">SerializationInfo</param>
        /// <param name="context">StreamingContext</param>
        protected MvaElement(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            // The owning array is read back under the same key GetObjectData writes, so renaming
            // either side breaks restoring saved elements.
            VariableArray = info.GetValue<MultiVarArray>("OwningMva");
        }

        #endregion

        #region Internal properties

        /// <summary>
        /// The instrument the owning Multi Variable Array belongs to.
        /// </summary>
        internal VariableArrayInstrument Instrument
        {
            get
            {
                // Null when the element has no owning array, rather than throwing.
                return VariableArray?.Instrument;
            }
        }

        /// <summary>
        /// The Multi Variable Array owning this element.
        /// </summary>
        internal MultiVarArray VariableArray { get; }

        #endregion

        #region IConfigurable 

        /// <devdoc>
        /// see <see cref="IConfigurable.Configure"/>
        /// </devdoc>
        public virtual void Configure()
        {}

        #endregion

        #region IDisposable

        /// <summary>
        /// Releases all resources used by this instance. 
        /// </summary>
        public void Dispose()
        {
            Dispose(true);

            // No finalizer is declared here; suppressing it keeps derived classes that add one
            // from running cleanup twice.
            GC.SuppressFinalize(this);
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Triggers the draw operation for this cell.
        /// </summary>
        /// <param name="e">The paint arguments.</param>        
        public virtual void Draw(PaintEventArgs e)
        {
        }

        /// <summary>
        /// Returns the title of the Multi Variable Array.
        /// </summary>
        /// <returns>The title of the Multi Variable Array.</returns>
        public virtual string GetDisplayName()
        {
            // The base element reports the instrument's name; derived elements may override with
            // their own.
            return torneTec.Visualization.Instruments.MultiVariableArray.Properties.Resources.INSTRUMENT_DISPLAYNAME_VariableArrayInstrument;
        }

        /// <summary>
        /// Populates the specified SerializationInfo with the data needed to serialize the target object.
        /// </summary>
        /// <param name="info">The SerializationInfo to populate with data.</param>
        /// <param name="context">The destination (see StreamingContext) for this deserialization.</param>
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Version info
            info.AddValue("MvaElementVersion", 1);
            
            // Persistent local variables
            info.AddValue("OwningMva", VariableArray);
        }

        /// <summary>
        /// Returns a value indicating whether the instrument supports the display of an configuration dialog.         
        /// </summary>
        public virtual bool IsConfigurable()
        {
            // Elements offer no configuration dialog unless a derived class overrides this,
            // matching the empty Configure.
            return false;
        }

        /// <summary>
        /// Runs when the entire object graph has been deserialized.
        /// </summary>
        /// <param name="sender">The object that initiated the callback.</param>
        public virtual void OnDeserialization(object sender)
        {
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Empty hook so derived elements can release handlers or resources; Dispose always passes
        /// true.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }

        #endregion
    }
}
