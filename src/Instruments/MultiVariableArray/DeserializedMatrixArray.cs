/*
 * Reads a matrix-array control from a COM stream and rebuilds it as the columns and rows of a
 * VariableArrayInstrument. The constructor reads the base control state and a version value, and
 * for one version it also runs two further readers on the same stream. Rows are then buffered one
 * at a time through LoadRow. LoadFinished sorts them, sets up the columns once from the first
 * row's sub-instrument type, and attaches each buffered row to a new grid row. LoadRow calls must
 * all come before LoadFinished, which empties the buffer when it is done.
 */
namespace torneTec.Visualization.Instruments.MultiVariableArray {
  using System;
  using System.Collections.Generic;
  using System.Runtime.InteropServices.ComTypes;
  using System.Runtime.InteropServices;
  using MFCDeserialization;

  class DeserializedMatrixArray: COleControlReader {
    public
    DeserializedMatrixArray(IStream stream, VariableArrayInstrument owner)
    : base(stream) {
      variableArrayInstrument = owner;
      int ver = BaseTypeReader.ReadInt32(stream);

      // Only the version equal to MakeLong(0, 1) constructs the two extra readers, and neither
      // instance is kept; for any other value neither is constructed.
      if (ver == BaseTypeReader.MakeLong((short)0, (short)1)) {
        new ArrayCtrlReader(stream, this.ArchiveVersion);
        new IDSColumnChangeImplReader(stream);
      };
    }

    /// <summary>
    /// Only buffers the row, so rows may arrive in any order; the row receives the stream and the
    /// type, and LoadFinished later reads its InstrumentType and DeserializedSubInstrument.
    /// </summary>
    public
    void
    LoadRow(Guid instrumentType, int left, int top, int width, int height,
      string instrumentName, IStream stream) {
      deserializedRows.Add(new DeserializedMatrixArrayRow(left, top, width,
        height, instrumentName, instrumentType, stream));
    }

    /// <summary>
    /// Must run after every LoadRow call. The top row's sub-instrument type sets the column
    /// layout for the whole array, and rows of other types get no layout of their own.
    /// </summary>
    internal void
    LoadFinished() {
      // The rows are built top to bottom, as they stood on screen, not in the stream's order.
      deserializedRows.Sort();
      // With no buffered rows nothing is configured, the instrument's existing columns stay as
      // they are, and no rows are added.
      if (deserializedRows.Count > 0) {
        // A type other than these five leaves the existing columns untouched, but rows are still
        // added below. If the sub-instrument is not the reader type the case expects, the as cast
        // gives null and the configure method fails at its first reader access, after
        // ConfigureForMatrixArray has already cleared the columns.
        switch (deserializedRows[0].InstrumentType) {
          case SubInstrumentType.NumericInput:
            ConfigureForNumericInput(deserializedRows[0].DeserializedSubInstrument as
              NumericInput2CtrlReader);
            break;
          case SubInstrumentType.Bar:
            ConfigureForBar(deserializedRows[0].DeserializedSubInstrument as
              BarCtrlReader);
            break;
          case SubInstrumentType.BitfieldEditor:
            ConfigureForBitfieldEditor(deserializedRows[0].DeserializedSubInstrument as
              BitfieldEditorCtrlReader);
            break;
          case SubInstrumentType.Display:
            ConfigureForDisplay(deserializedRows[0].DeserializedSubInstrument as
              Display2CtrlReader);
            break;
          case SubInstrumentType.MultiStateLED:
            ConfigureForMultiStateLED(deserializedRows[0].DeserializedSubInstrument as
              MultiStateLEDCtrlReader);
            break;
        }
      }

      // Each buffered row adds one grid row; if Rows.Add does not return a VariableRow, that grid
      // row stays in the array without deserialized data.
      foreach (DeserializedMatrixArrayRow row in this.deserializedRows) {
        VariableRow varRow =
          variableArrayInstrument.VariableRowArray.Rows.Add() as VariableRow;
        if (varRow != null) {
          varRow.DeserializedMatrixArrayRow = row;
        }
      }
      // Emptying the buffer means a second LoadFinished call finds no rows and changes nothing.
      deserializedRows.Clear();
    }

    /// <summary>
    /// Builds four columns: indicator, block/variable label, a value column showing bars, and a
    /// unit label. Each width is RelativeWidth percent of the client width, truncated toward zero.
    /// For example, a client width of 333 and RelativeWidth 12.5 give (int)(12.5 * 333 / 100) =
    /// (int)41.625 = 41. The truncation can leave the widths summing to a little less than the
    /// client width.
    /// </summary>
    void
    ConfigureForBar(BarCtrlReader reader) {
      // Clearing the columns first is what makes the fixed indices 0 to 3 below refer to the
      // columns added here, in this order.
      ConfigureForMatrixArray();

      double width = variableArrayInstrument.ClientPosition.Width;

      variableArrayInstrument.VariableRowArray.Columns.Add(ColumnTypes.Indicator);
      variableArrayInstrument.VariableRowArray.Columns[0].Header.Text = String.Empty;
      // The icon, variable-name and description areas are cast to SubInstrComponentReader to reach
      // RelativeWidth, while SubInstrComponent is used without a cast.
      variableArrayInstrument.VariableRowArray.Columns[0].Width =
        (int)(((SubInstrComponentReader)reader.SubInstrBase.ColumnsImpl.SubInstrIconArea).
          RelativeWidth * width / 100);

      variableArrayInstrument.VariableRowArray.Columns.Add(ColumnTypes.Label);
      ((LabelColumn)variableArrayInstrument.VariableRowArray.Columns[1]).Label =
        "{%BLOCK%}/{%VARIABLE%}";
      ((LabelColumn)variableArrayInstrument.VariableRowArray.Columns[1]).TextAbbreviationRule =
        torneTec.Common.Automation.Enums.TextAbbreviationRule.PathEllipsis;
      variableArrayInstrument.VariableRowArray.Columns[1].Width =
        (int)(((SubInstrComponentReader)reader.SubInstrBase.ColumnsImpl.SubInstrVarName).
          RelativeWidth * width / 100);


      variableArrayInstrument.VariableRowArray.Columns.Add(ColumnTypes.Value);
      variableArrayInstrument.VariableRowArray.Columns[2].Width =
        (int)(reader.SubInstrBase.ColumnsImpl.SubInstrComponent.RelativeWidth * width / 100);
      ((ValueColumn)variableArrayInstrument.VariableRowArray.Columns[2]).ChangeCellType(
        ValueCellTypes.Bar, false);

      variableArrayInstrument.VariableRowArray.Columns.Add(ColumnTypes.Label);
      variableArrayInstrument.VariableRowArray.Columns[3].Width =
        (int)(((SubInstrComponentReader)reader.SubInstrBase.ColumnsImpl.SubInstrDesrArea).
          RelativeWidth * width / 100);
      ((LabelColumn)variableArrayInstrument.VariableRowArray.Columns[3]).Label =
        "{%UNIT%}{%DISPLAYMODESOURCE%}";
    }

    /// <summary>
    /// Builds three columns, indicator, label and a value column using the Bitfield cell type, with
    /// no unit column.
    /// </summary>
    void
    ConfigureForBitfieldEditor(BitfieldEditorCtrlReader reader) {
      ConfigureForMatrixArray();

      double width = variableArrayInstrument.ClientPosition.Width;

      variableArrayInstrument.VariableRowArray.Columns.Add(ColumnTypes.Indicator);
      variableArrayInstrument.VariableRowArray.Columns[0].Header.Text = String.Empty;
      variableArrayInstrument.VariableRowArray.Columns[0].Width =
        (int)(((SubInstrComponentReader)reader.SubInstrBase.ColumnsImpl.
          SubInstrIconArea).RelativeWidth * width / 100);

      variableArrayInstrument.VariableRowArray.Columns.Add(ColumnTypes.Label);
      ((LabelColumn)variableArrayInstrument.VariableRowArray.Columns[1]).Label =
        "{%BLOCK%}/{%VARIABLE%}";
      ((LabelColumn)variableArrayInstrument.VariableRowArray.Columns[1]).TextAbbreviationRule =
        torneTec.Common.Automation.Enums.TextAbbreviationRule.PathEllipsis;
      variableArrayInstrument.VariableRowArray.Columns[1].Width =
        (int)(((SubInstrComponentReader)reader.SubInstrBase.ColumnsImpl.SubInstrVarName).
          RelativeWidth * width / 100);

      variableArrayInstrument.VariableRowArray.Columns.Add(ColumnTypes.Value);
      variableArrayInstrument.VariableRowArray.Columns[2].Width =
        (int)(reader.SubInstrBase.ColumnsImpl.SubInstrComponent.RelativeWidth * width / 100);
      ((ValueColumn)variableArrayInstrument.VariableRowArray.Columns[2]).ChangeCellType(
        ValueCellTypes.Bitfield, false);
    }

    /// <summary>
    /// Uses the same four-column layout as ConfigureForBar, with the Display cell type in the value
    /// column.
    /// </summary>
    void
    ConfigureForDisplay(Display2CtrlReader reader) {
      ConfigureForMatrixArray();

      double width = variableArrayInstrument.ClientPosition.Width;

      variableArrayInstrument.VariableRowArray.Columns.Add(ColumnTypes.Indicator);
      variableArrayInstrument.VariableRowArray.Columns[0].Header.Text = String.Empty;
      variableArrayInstrument.VariableRowArray.Columns[0].Width =
        (int)(((SubInstrComponentReader)reader.SubInstrBase.ColumnsImpl.SubInstrIconArea).
          RelativeWidth * width / 100);

      variableArrayInstrument.VariableRowArray.Columns.Add(ColumnTypes.Label);
      ((LabelColumn)variableArrayInstrument.VariableRowArray.Columns[1]).Label =
        "{%BLOCK%}/{%VARIABLE%}";
      ((LabelColumn)variableArrayInstrument.VariableRowArray.Columns[1]).TextAbbreviationRule =
        torneTec.Common.Automation.Enums.TextAbbreviationRule.PathEllipsis;
      variableArrayInstrument.VariableRowArray.Columns[1].Width =
        (int)(((SubInstrComponentReader)reader.SubInstrBase.ColumnsImpl.SubInstrVarName).
          RelativeWidth * width / 100);


      variableArrayInstrument.VariableRowArray.Columns.Add(ColumnTypes.Value);
      variableArrayInstrument.VariableRowArray.Columns[2].Width =
        (int)(reader.SubInstrBase.ColumnsImpl.SubInstrComponent.RelativeWidth * width / 100);
      ((ValueColumn)variableArrayInstrument.VariableRowArray.Columns[2]).ChangeCellType(
        ValueCellTypes.Display, false);

      variableArrayInstrument.VariableRowArray.Columns.Add(ColumnTypes.Label);
      variableArrayInstrument.VariableRowArray.Columns[3].Width =
        (int)(((SubInstrComponentReader)reader.SubInstrBase.ColumnsImpl.SubInstrDesrArea).
          RelativeWidth * width / 100);
      ((LabelColumn)variableArrayInstrument.VariableRowArray.Columns[3]).Label =
        "{%UNIT%}{%DISPLAYMODESOURCE%}";
    }

    /// <summary>
    /// Every ConfigureFor method runs this first. It removes all columns, hides the column header
    /// and row header by setting their size to 0, and turns off the instrument border.
    /// </summary>
    void
    ConfigureForMatrixArray() {
      variableArrayInstrument.VariableRowArray.Columns.Clear();
      variableArrayInstrument.VariableRowArray.Header.ColumnHeader.Height = 0;
      variableArrayInstrument.VariableRowArray.Header.RowHeader.Width = 0;

      variableArrayInstrument.InstrumentBorder.Enabled = false;
    }

    /// <summary>
    /// Builds three columns, indicator, label and a value column using the LED cell type, with no
    /// unit column.
    /// </summary>
    void
    ConfigureForMultiStateLED(MultiStateLEDCtrlReader reader) {
      ConfigureForMatrixArray();

      double width = variableArrayInstrument.ClientPosition.Width;

      variableArrayInstrument.VariableRowArray.Columns.Add(ColumnTypes.Indicator);
      variableArrayInstrument.VariableRowArray.Columns[0].Header.Text = String.Empty;
      variableArrayInstrument.VariableRowArray.Columns[0].Width =
        (int)(((SubInstrComponentReader)reader.SubInstrBase.ColumnsImpl.SubInstrIconArea).
          RelativeWidth * width / 100);

      variableArrayInstrument.VariableRowArray.Columns.Add(ColumnTypes.Label);
      ((LabelColumn)variableArrayInstrument.VariableRowArray.Columns[1]).Label =
        "{%BLOCK%}/{%VARIABLE%}";
      ((LabelColumn)variableArrayInstrument.VariableRowArray.Columns[1]).TextAbbreviationRule =
        torneTec.Common.Automation.Enums.TextAbbreviationRule.PathEllipsis;
      variableArrayInstrument.VariableRowArray.Columns[1].Width =
        (int)(((SubInstrComponentReader)reader.SubInstrBase.ColumnsImpl.SubInstrVarName).
          RelativeWidth * width / 100);

      variableArrayInstrument.VariableRowArray.Columns.Add(ColumnTypes.Value);
      variableArrayInstrument.VariableRowArray.Columns[2].Width =
        (int)(reader.SubInstrBase.ColumnsImpl.SubInstrComponent.RelativeWidth * width / 100);
      ((ValueColumn)variableArrayInstrument.VariableRowArray.Columns[2]).ChangeCellType(
        ValueCellTypes.LED, false);
    }

    /// <summary>
    /// Builds the same four columns as ConfigureForDisplay, but never calls ChangeCellType, so the
    /// value column keeps whatever cell type Columns.Add gives a Value column.
    /// </summary>
    void
    ConfigureForNumericInput(NumericInput2CtrlReader reader) {
      ConfigureForMatrixArray();

      double width = variableArrayInstrument.ClientPosition.Width;

      variableArrayInstrument.VariableRowArray.Columns.Add(ColumnTypes.Indicator);
      variableArrayInstrument.VariableRowArray.Columns[0].Header.Text = String.Empty;
      variableArrayInstrument.VariableRowArray.Columns[0].Width =
        (int)(((SubInstrComponentReader)reader.SubInstrBase.ColumnsImpl.SubInstrIconArea).
          RelativeWidth * width / 100);

      variableArrayInstrument.VariableRowArray.Columns.Add(ColumnTypes.Label);
      ((LabelColumn)variableArrayInstrument.VariableRowArray.Columns[1]).Label =
        "{%BLOCK%}/{%VARIABLE%}";
      ((LabelColumn)variableArrayInstrument.VariableRowArray.Columns[1]).TextAbbreviationRule =
        torneTec.Common.Automation.Enums.TextAbbreviationRule.PathEllipsis;
      variableArrayInstrument.VariableRowArray.Columns[1].Width =
        (int)(((SubInstrComponentReader)reader.SubInstrBase.ColumnsImpl.SubInstrVarName).
          RelativeWidth * width / 100);


      variableArrayInstrument.VariableRowArray.Columns.Add(ColumnTypes.Value);
      variableArrayInstrument.VariableRowArray.Columns[2].Width =
        (int)(reader.SubInstrBase.ColumnsImpl.SubInstrComponent.RelativeWidth * width / 100);

      variableArrayInstrument.VariableRowArray.Columns.Add(ColumnTypes.Label);
      variableArrayInstrument.VariableRowArray.Columns[3].Width =
        (int)(((SubInstrComponentReader)reader.SubInstrBase.ColumnsImpl.SubInstrDesrArea).
          RelativeWidth * width / 100);
      ((LabelColumn)variableArrayInstrument.VariableRowArray.Columns[3]).Label =
        "{%UNIT%}{%DISPLAYMODESOURCE%}";
    }

    private readonly VariableArrayInstrument variableArrayInstrument;
    /// <summary>
    /// Filled by LoadRow and emptied at the end of LoadFinished.
    /// </summary>
    private readonly List<DeserializedMatrixArrayRow> deserializedRows = new
      List<DeserializedMatrixArrayRow>();
  }
}
