using System.Runtime.Serialization;
using torneTec.Common.VariableAccessLib;
namespace torneTec.Visualization.Instruments.MultiVariableArray
{
    /// <summary>Control and administrate a single connection to and from the data source.</summary>
    /// <remarks>This variable manager instance can be use for arrays only! Additional to the main variable it can be
    /// configured with a second variable for write access. This has the consequence that a change on the second variable is
    /// not handeled like a change on the main variable, but automatically transferred into the main variable.
    /// That allows the possibility to create separate read and write access to the same buffer area.</remarks>
    [Serializable]
    public class VariableManagerVarArray : VariableManagerAdditionalWrite
    {
        /// <summary>Initializes a new instance of the <see cref="VariableManagerVarArray"/> class.</summary>
        public VariableManagerVarArray()
        {
        }

        /// <summary>Initializes a new instance of the <see cref="VariableManagerVarArray"/> class based on serialization data.</summary>
        /// <param name="info">The <see cref="SerializationInfo"/> holding the serialized object data.</param>
        /// <param name="context">The <see cref="StreamingContext"/> containing the source and destination of the serialized stream.</param>
        /// <remarks>
        /// Loads the needed components of the variable manager.
        /// </remarks>
        protected VariableManagerVarArray(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        /// <summary>
        /// While set, the change notifications below are swallowed so that deleting a row does not
        /// raise connection, value or variable events for it.
        /// </summary>
        internal bool DeleteRowInProgress { get; set; }
        internal VariableRow VariableRow { get; set; }
        /// <summary>
        /// Automation events raised by this manager are tied to the row it belongs to.
        /// </summary>
        protected override object RelatedAutomationObject => VariableRow;

        /// <summary>Populates a <see cref="SerializationInfo"/> with the data needed to serialize the target object.</summary>
        /// <param name="info">The <see cref="SerializationInfo"/> to populate with data.</param>
        /// <param name="context">The destination <see cref="StreamingContext"/> for this serialization.</param>
        /// <remarks>This version adds an <see cref="int"/> mark to the serialized object.</remarks>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            // The version mark lets later readers tell which layout of this object was stored.
            info.AddValue("VariableManagerVarArrayVersion", 1);
        }

        /// <summary>Determines whether the specified variable for additional write access is supported by this instance of the variable manager.</summary>
        /// <param name="variableAdapter">The <see cref="VariableAdapter"/> to test.</param>
        /// <returns>
        /// <c>true</c> if the variable is supported; otherwise <c>false</c>.
        /// </returns>
        public override bool IsAdditionalWriteVariableSupported(VariableAdapter variableAdapter)
        {
            // An unconnected variable is reported as supported; the check only applies once a
            // connection exists.
            if (variableAdapter.IsConnected)
            {
                var varInfo = variableAdapter.VariableAccessor.VariableInfo;
                // Axis vectors and structure function classes are always rejected before the
                // connection is asked.
                if (varInfo.VariableCharacteristics == VaVariableCharacteristicsConstants.vcAxisVector || varInfo.VariableCharacteristics == VaVariableCharacteristicsConstants.vcStructureFuncClass)
                {
                    return false;
                }

                return ConnectionObject.VariableIsSupported(varInfo);
            }

            return true;
        }

        /// <summary>Determines whether the currently assigned main variable is supported by this instance of the VariableManager.</summary>
        /// <returns>
        /// <c>true</c> if the variable is supported; otherwise <c>false</c>.
        /// </returns>
        /// <remarks>
        /// A variable is supported, if the <see cref="IVaVariableInfo.DataType">IVaVariableInfo.DataType</see>
        /// is supported by the <see cref="VisualizationXGridConversionAdapter">VisualizationXGridConversionAdapter</see>
        /// class.
        /// </remarks>
        public override bool IsMainVariableSupported()
        {
            // Same rule as for the additional write variable, applied to the main variable.
            if (IsConnected)
            {
                var varInfo = MainVariableAdapter.VariableAccessor.VariableInfo;
                if (varInfo.VariableCharacteristics == VaVariableCharacteristicsConstants.vcAxisVector || varInfo.VariableCharacteristics == VaVariableCharacteristicsConstants.vcStructureFuncClass)
                {
                    return false;
                }

                return ConnectionObject.VariableIsSupported(varInfo);
            }

            return true;
        }

        /// <summary>Raises the <see cref="VariableManagerBase.MainConnectionChanged" /> event.</summary>
        /// <param name="e">A <see cref="ConnectionChangeEventArgs" /> that contains the event data.</param>
        /// <remarks>This publishes the new connection to the <see cref="MainConnection"/> property.</remarks>
        protected override void OnMainConnectionChanged(ConnectionChangeEventArgs e)
        {
            // Each of these overrides forwards to the base only outside a row deletion.
            if (!DeleteRowInProgress)
            {
                base.OnMainConnectionChanged(e);
            }
        }

        /// <summary>Raises the <see cref="VariableManagerBase.ValueChanged" /> event.</summary>
        /// <param name="e">An <see cref="EventArgs" /> that contains the event data.</param>
        /// <remarks>This forwards the <see cref="IModifiedReciever.SignalModified"/> call
        /// if the new value is different from the value before.</remarks>
        protected override void OnValueChanged(EventArgs e)
        {
            if (!DeleteRowInProgress)
            {
                base.OnValueChanged(e);
            }
        }

        /// <summary>Raises the <see cref="VariableManagerBase.VariableChanged" /> event.</summary>
        /// <param name="e">An <see cref="EventArgs" /> that contains the event data.</param>
        protected override void OnVariableChanged(EventArgs e)
        {
            if (!DeleteRowInProgress)
            {
                base.OnVariableChanged(e);
            }
        }

        /// <summary>Called before the main variable changes.</summary>
        /// <param name="e">An <see cref="EventArgs" /> that contains the event data.</param>
        protected override void OnVariableChanging(EventArgs e)
        {
            if (!DeleteRowInProgress)
            {
                base.OnVariableChanging(e);
            }
        }
    }
}
