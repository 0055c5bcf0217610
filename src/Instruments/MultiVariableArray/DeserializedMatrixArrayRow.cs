/*
 * Describes one sub-instrument placed in a matrix array: its position and size, its name, a type
 * resolved from a GUID, and an object read from a COM IStream by a type-specific reader. The
 * constructor first maps the GUID to a SubInstrumentType and then picks the matching reader. When
 * that reader exposes a SubInstrBase, the constructor also copies the highlight flag and colors
 * from its configuration. The other members return what the constructor stored, except the
 * position and name properties, which stay writable. Rows compare by their Top coordinate, so
 * sorting a collection of them arranges them from top to bottom.
 */
using System;
using System.Runtime.InteropServices.ComTypes;
using System.Drawing;

namespace torneTec.Visualization.Instruments.MultiVariableArray
{
  /// <summary>
  /// This class holds the data of one instrument contained in a MultiVariableArray (mva).
  /// </summary>
  internal class DeserializedMatrixArrayRow : IComparable<DeserializedMatrixArrayRow>
  {
    /// <summary>
    /// Null when the GUID matched no known type; otherwise it holds the reader object created in
    /// the constructor.
    /// </summary>
    readonly object m_DeserializedSubInstrument;
    
    /// <summary>
    /// Starts as Unknown and is changed only by InitSubInstrumentType; if no GUID matches, it stays
    /// Unknown.
    /// </summary>
    private torneTec.Visualization.Instruments.MFCDeserialization.SubInstrumentType m_InstrumentType = torneTec.Visualization.Instruments.MFCDeserialization.SubInstrumentType.Unknown;

    /// <summary>
    /// Null until a reader with a non-null SubInstrBase supplies its configuration. The two color
    /// fields below are assigned in the same branches, so all three are either set together or left
    /// null.
    /// </summary>
    readonly bool? m_HighLight;

    readonly Color? m_HighlightedBackgroundColor;

    readonly Color? m_HighlightedForegroundColor;

    /// <summary>
    /// Nothing is read from stream here directly. It is passed whole to the reader chosen by the
    /// resolved type, so for an Unknown type this code leaves the stream untouched.
    /// </summary>
    public DeserializedMatrixArrayRow(
      int left, int top, int width, int height,
      string instrumentName,
      Guid instrumentType,
      IStream stream)
    {
      // Must run before the switch below, which branches on the field this call sets.
      InitSubInstrumentType(instrumentType);
      Left = left;
      Top = top;
      Width = width;
      Height = height;
      InstrumentName = instrumentName;

      // Each case follows the same pattern: construct the reader, then copy the highlight settings
      // only if its SubInstrBase is non-null; otherwise HighLight and both colors remain null.
      switch (m_InstrumentType)
      {
        case torneTec.Visualization.Instruments.MFCDeserialization.SubInstrumentType.NumericInput:
          m_DeserializedSubInstrument = new torneTec.Visualization.Instruments.MFCDeserialization.NumericInput2CtrlReader(stream);
          if (((torneTec.Visualization.Instruments.MFCDeserialization.NumericInput2CtrlReader)m_DeserializedSubInstrument).SubInstrBase != null)
          {
            this.m_HighLight = ((torneTec.Visualization.Instruments.MFCDeserialization.NumericInput2CtrlReader)this.m_DeserializedSubInstrument).SubInstrBase.Configuration.Highlighted;
            this.m_HighlightedBackgroundColor = ((torneTec.Visualization.Instruments.MFCDeserialization.NumericInput2CtrlReader)this.m_DeserializedSubInstrument).SubInstrBase.Configuration.HighlightedBackgroundColor;
            this.m_HighlightedForegroundColor = ((torneTec.Visualization.Instruments.MFCDeserialization.NumericInput2CtrlReader)this.m_DeserializedSubInstrument).SubInstrBase.Configuration.HighlightedForegroundColor;
          }
          break;
        case torneTec.Visualization.Instruments.MFCDeserialization.SubInstrumentType.MultiStateLED:
          m_DeserializedSubInstrument = new torneTec.Visualization.Instruments.MFCDeserialization.MultiStateLEDCtrlReader(stream);
          if (((torneTec.Visualization.Instruments.MFCDeserialization.MultiStateLEDCtrlReader)m_DeserializedSubInstrument).SubInstrBase != null)
          {
            this.m_HighLight = ((torneTec.Visualization.Instruments.MFCDeserialization.MultiStateLEDCtrlReader)this.m_DeserializedSubInstrument).SubInstrBase.Configuration.Highlighted;
            this.m_HighlightedBackgroundColor = ((torneTec.Visualization.Instruments.MFCDeserialization.MultiStateLEDCtrlReader)this.m_DeserializedSubInstrument).SubInstrBase.Configuration.HighlightedBackgroundColor;
            this.m_HighlightedForegroundColor = ((torneTec.Visualization.Instruments.MFCDeserialization.MultiStateLEDCtrlReader)this.m_DeserializedSubInstrument).SubInstrBase.Configuration.HighlightedForegroundColor;
          }
          break;
        case torneTec.Visualization.Instruments.MFCDeserialization.SubInstrumentType.Display:
          m_DeserializedSubInstrument = new torneTec.Visualization.Instruments.MFCDeserialization.Display2CtrlReader(stream);
          if (((torneTec.Visualization.Instruments.MFCDeserialization.Display2CtrlReader)m_DeserializedSubInstrument).SubInstrBase != null)
          {
            this.m_HighLight = ((torneTec.Visualization.Instruments.MFCDeserialization.Display2CtrlReader)this.m_DeserializedSubInstrument).SubInstrBase.Configuration.Highlighted;
            this.m_HighlightedBackgroundColor = ((torneTec.Visualization.Instruments.MFCDeserialization.Display2CtrlReader)this.m_DeserializedSubInstrument).SubInstrBase.Configuration.HighlightedBackgroundColor;
            this.m_HighlightedForegroundColor = ((torneTec.Visualization.Instruments.MFCDeserialization.Display2CtrlReader)this.m_DeserializedSubInstrument).SubInstrBase.Configuration.HighlightedForegroundColor;
          }
          break;
        case torneTec.Visualization.Instruments.MFCDeserialization.SubInstrumentType.BitfieldEditor:
          m_DeserializedSubInstrument = new torneTec.Visualization.Instruments.MFCDeserialization.BitfieldEditorCtrlReader(stream);
          if (((torneTec.Visualization.Instruments.MFCDeserialization.BitfieldEditorCtrlReader)m_DeserializedSubInstrument).SubInstrBase != null)
          {
            this.m_HighLight = ((torneTec.Visualization.Instruments.MFCDeserialization.BitfieldEditorCtrlReader)this.m_DeserializedSubInstrument).SubInstrBase.Configuration.Highlighted;
            this.m_HighlightedBackgroundColor = ((torneTec.Visualization.Instruments.MFCDeserialization.BitfieldEditorCtrlReader)this.m_DeserializedSubInstrument).SubInstrBase.Configuration.HighlightedBackgroundColor;
            this.m_HighlightedForegroundColor = ((torneTec.Visualization.Instruments.MFCDeserialization.BitfieldEditorCtrlReader)this.m_DeserializedSubInstrument).SubInstrBase.Configuration.HighlightedForegroundColor;
          }
          break;
        case torneTec.Visualization.Instruments.MFCDeserialization.SubInstrumentType.Bar:
          m_DeserializedSubInstrument = new torneTec.Visualization.Instruments.MFCDeserialization.BarCtrlReader(stream);
          if (((torneTec.Visualization.Instruments.MFCDeserialization.BarCtrlReader)m_DeserializedSubInstrument).SubInstrBase != null)
          {
            this.m_HighLight = ((torneTec.Visualization.Instruments.MFCDeserialization.BarCtrlReader)this.m_DeserializedSubInstrument).SubInstrBase.Configuration.Highlighted;
            this.m_HighlightedBackgroundColor = ((torneTec.Visualization.Instruments.MFCDeserialization.BarCtrlReader)this.m_DeserializedSubInstrument).SubInstrBase.Configuration.HighlightedBackgroundColor;
            this.m_HighlightedForegroundColor = ((torneTec.Visualization.Instruments.MFCDeserialization.BarCtrlReader)this.m_DeserializedSubInstrument).SubInstrBase.Configuration.HighlightedForegroundColor;
          }
          break;
        // Unknown types create no reader, so DeserializedSubInstrument stays null and anything
        // casting it has to check InstrumentType or null first.
        default:
          break;
      }
      
    }

    /// <summary>
    /// The object's runtime type matches InstrumentType: NumericInput gives a
    /// NumericInput2CtrlReader, MultiStateLED a MultiStateLEDCtrlReader, Display a
    /// Display2CtrlReader, BitfieldEditor a BitfieldEditorCtrlReader and Bar a BarCtrlReader.
    /// </summary>
    public object DeserializedSubInstrument
    {
      get
      {
        return m_DeserializedSubInstrument;
      }
    }

    public int Height { get; set; }

    /// <summary>
    /// Null means no configuration was read, which is distinct from a false value taken from a
    /// configuration.
    /// </summary>
    public bool? HighLight
    {
      get
      {
        return this.m_HighLight;
      }
    } 

    public Color? HighlightedBackgroundColor
    {
      get
      {
        return this.m_HighlightedBackgroundColor;
      }
    }

    public Color? HighlightedForegroundColor
    {
      get
      {
        return this.m_HighlightedForegroundColor;
      }
    }

    public string InstrumentName { get; set; }

    /// <summary>
    /// Reports Unknown when the GUID passed to the constructor matched none of the values listed in
    /// InitSubInstrumentType.
    /// </summary>
    public torneTec.Visualization.Instruments.MFCDeserialization.SubInstrumentType InstrumentType
    {
      get
      {
        return m_InstrumentType;
      }
    }

    /// <summary>
    /// Position and size are copied from the constructor arguments and, unlike the highlight
    /// values, can be changed afterwards. Top also drives CompareTo, so changing it after a sort
    /// leaves the collection out of order.
    /// </summary>
    public int Left { get; set; }
    public int Top { get; set; }
    public int Width { get; set; }

    /// <summary>
    /// Orders rows by Top alone. With this.Top 10 and other.Top 30 the result is -1, so this row
    /// sorts first. Equal Top values give 0 regardless of Left, so rows on one line keep whatever
    /// order the sort leaves them in. other is dereferenced without a check and must not be null.
    /// </summary>
    public int CompareTo(DeserializedMatrixArrayRow other)
    {
      int result = 0;
      if (other.Top > this.Top)
      {
        result = -1;
      }
      else if (other.Top < this.Top)
      {
        result = 1;
      }
      return result;
    }

    #region Private helper methods

    /// <summary>
    /// Sets m_InstrumentType from a fixed table of GUIDs: three map to NumericInput, three to
    /// MultiStateLED, and two each to Display, Bar and BitfieldEditor. Guid parsing ignores letter
    /// case, so the mixed-case literals compare by value. An unmatched GUID leaves the field
    /// unchanged.
    /// </summary>
    private void InitSubInstrumentType(Guid instrumentGuid)
    {
      if (instrumentGuid.Equals(new Guid("d6776972-3d85-11d6-9e60-0060978046d1")) ||
         instrumentGuid.Equals(new Guid("8C970FCA-C298-425E-83CD-B594E41707A4")) ||
         instrumentGuid.Equals(new Guid("70586EB9-E240-4eb0-AC4B-BF326AB1A5F9")))
      {
        m_InstrumentType = torneTec.Visualization.Instruments.MFCDeserialization.SubInstrumentType.NumericInput;
      }
      else if (instrumentGuid.Equals(new Guid("A021C236-47C5-45D9-ADE3-6121C655094A")) ||
              instrumentGuid.Equals(new Guid("318c241e-4822-4c0e-a550-69822caf48cc")) ||
              instrumentGuid.Equals(new Guid("75145DAA-B748-4d08-83AB-A77F5626C72E")))
      {
        m_InstrumentType = torneTec.Visualization.Instruments.MFCDeserialization.SubInstrumentType.MultiStateLED;
      }
      else if (instrumentGuid.Equals(new Guid("86A0D0B8-F30A-48c6-A1DE-3F685E890D3C")) ||
              instrumentGuid.Equals(new Guid("41F77DAB-3039-11D6-9E51-0060978046D1")))
      {
        m_InstrumentType = torneTec.Visualization.Instruments.MFCDeserialization.SubInstrumentType.Display;
      }
      else if (instrumentGuid.Equals(new Guid("C1749FC5-A5AC-4071-92ED-AB8F977080FA")) ||
              instrumentGuid.Equals(new Guid("29D020E1-81DF-11d6-9EA6-0060978046D1")))
      {
        m_InstrumentType = torneTec.Visualization.Instruments.MFCDeserialization.SubInstrumentType.Bar;
      }
      else if (instrumentGuid.Equals(new Guid("AA6AA4EC-031E-426c-A954-C89AF2CB4CAC")) ||
              instrumentGuid.Equals(new Guid("AD07E7FB-6C67-4fa7-91F7-5E6046652CF2")))
      {
        m_InstrumentType = torneTec.Visualization.Instruments.MFCDeserialization.SubInstrumentType.BitfieldEditor;
      }
    }

    #endregion
  }
}
