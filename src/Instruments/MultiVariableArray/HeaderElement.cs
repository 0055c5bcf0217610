/*
 * Base for the header parts; it holds the HeaderArea that owns them, and subclasses reach the
 * array and sibling parts through Owner. It writes the owner and a version marker for
 * serialization. Its empty OnDeserialization gives subclasses a hook that runs once the object
 * graph is restored.
 */
using System;
using System.Runtime.Serialization;
using System.Security;
using System.Security.Permissions;
using System.Windows.Forms;
using torneTec.Runtime.InstrumentHandling.VisualizationTypeDefinitions.Extensions;

namespace torneTec.Visualization.Instruments.MultiVariableArray;

/// <summary>
/// Base class for the elements of the header area.
/// </summary>
[Serializable]
public class HeaderElement : ISerializable, IDeserializationCallback
{
    #region Constructors and Destructor

    /// <summary>
    /// A constructor.
    /// </summary>
    public HeaderElement( HeaderArea owner )
    {
        Owner = owner;
    }

    protected HeaderElement( SerializationInfo info, StreamingContext context )
    {
        Owner = info.GetValue<HeaderArea>( "Owner" );
    }

    #endregion

    /// <summary>
    /// Retrieves the owner.
    /// </summary>
    public HeaderArea Owner { get; }

    public virtual void GetObjectData( SerializationInfo info, StreamingContext context )
    {
        info.AddValue( "Owner", Owner );
        info.AddValue( "HeaderElementVersion", 1 );
    }

    public virtual void OnDeserialization( object sender )
    {
    }
}
