using torneTec.Visualization.Instruments.MultiVariableArray.Properties;

namespace torneTec.Visualization.Instruments.MultiVariableArray
{
    /// <summary>
    /// This class helps to convert the column types from it value of the enumeration type
    /// into readable text strings.
    /// </summary>
    internal class ColumnTypeWrapper
    {
        #region Properties

        /// <summary>
        /// Gets the value of the column type as <see cref="ColumnTypes"/> enumeration value.
        /// </summary>
        public ColumnTypes TypeOfColumn { get; } = ColumnTypes.Value;

        /// <summary>
        /// Gets the localized name of the <see cref="ColumnTypes"/> values.
        /// </summary>
        public string LocalizedName
        {
            // For value columns the cell type name replaces the column type name. For example a
            // Value column with Slider cells is listed under the Slider text, not the value column
            // text.
            get
            {
                // Retrieve the localized string for column types
                string name = GetLocalizedColumnName();

                // Retrieve the localized string for value cell types (if column type is value type)
                if (this.TypeOfColumn == ColumnTypes.Value)
                {
                    // Uses TypeOfValueCell, which is the enum default when the one-argument
                    // constructor was used.
                    name = GetLocalizedValueCellName();
                }

                return name;
            }
        }

        /// <summary>
        /// Gets the value of the value cell - if type of column is value type.
        /// </summary>
        public ValueCellTypes TypeOfValueCell { get; }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Constructor for a line of ColumnTypeDescription.
        /// </summary>
        public ColumnTypeWrapper()
        {
        }

        /// <summary>
        /// Constructor for a line of ColumnTypeDescription with a type of column.
        /// </summary>
        /// <param name="colType">
        /// The type of column must be one of <see cref="ColumnTypes"/> values.
        /// </param>
        public ColumnTypeWrapper(ColumnTypes colType)
        {
            // Store type of column
            this.TypeOfColumn = colType;
        }

        /// <summary>
        /// Constructor for a line of ColumnTypeDescription with a type of column and value cell.
        /// </summary>
        /// <param name="colType">
        /// The type of column must be one of <see cref="ColumnTypes"/> values.
        /// </param>
        /// <param name="valType">
        /// The type of value cell must be one of <see cref="ValueCellTypes"/> values.
        /// </param>
        public ColumnTypeWrapper(ColumnTypes colType, ValueCellTypes valType)
        {
            // Store types
            this.TypeOfColumn = colType;
            // Only this constructor sets the value cell type; the other constructors leave it at
            // the enum default, and the parameterless one also leaves the column type at Value.
            this.TypeOfValueCell = valType;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Creates a new <see cref="ColumnBase"/> instance.
        /// </summary>
        /// <param name="coll">
        /// Reference to collection of columns.
        /// </param>
        /// <param name="id">
        /// Index where column has to inserted.
        /// </param>
        public void CreateNewColumn(ColumnCollection coll, int id)
        {
            // Retrieve a new column
            ColumnBase newCol = coll.CreateColumn(this.TypeOfColumn);

            // Add column to collection
            coll.Insert(id, newCol);

            // Set column name
            coll[id].Header.Text = GetLocalizedColumnName();

            // Update widths, for example
            coll.RepositionColumns(true);

            // If we got a value cell as new column - change cell type
            if (this.TypeOfColumn == ColumnTypes.Value)
            {
                ((ValueColumn)newCol).ChangeCellType(this.TypeOfValueCell, false);
            }
        }

        /// <summary>
        /// Retrieves the localized name of the settings as string.
        /// </summary>
        /// <returns>
        /// Localized name of the settings.
        /// </returns>
        public override string ToString()
        {
            // Returns the display text used when instances are shown in a list.
            return LocalizedName;
        }

        /// <summary>
        /// Gets the localized name of the given <see cref="ColumnTypes"/> enumeration value.
        /// </summary>
        /// <returns>
        /// Localized version of the column type value as string.
        /// </returns>
        internal string GetLocalizedColumnName()
        {
            // Column types without a case yield an empty string. That string then also becomes the
            // header text in CreateNewColumn.
            string nameColumn = string.Empty;

            // Handle each item of column type enumeration
            switch (this.TypeOfColumn)
            {
                // Each case maps one column type to its localized name; a new column type needs
                // its own case here to get a header text.
                case ColumnTypes.Indicator:
                    {
                        nameColumn = Resources.IndicatorColumn;
                        break;
                    }
                case ColumnTypes.Label:
                    {
                        nameColumn = Resources.LabelColumn;
                        break;
                    }

                case ColumnTypes.MinMax:
                    {
                        nameColumn = Resources.MinMaxColumn;
                        break;
                    }

                case ColumnTypes.RangeCheck:
                    {
                        nameColumn = Resources.RangeCheckColumn;
                        break;
                    }

                case ColumnTypes.Value:
                    {
                        nameColumn = Resources.ValueColumn;
                        break;
                    }
            }

            // The column type name is returned even for value columns; CreateNewColumn uses this
            // text as the header, while LocalizedName uses the cell name instead.
            return nameColumn;
        }

        /// <summary>
        /// Gets the localized name of the given <see cref="ValueCellTypes"/> enumeration value.
        /// </summary>
        /// <returns>
        /// Localized version of the column type value as string.
        /// </returns>
        internal string GetLocalizedValueCellName()
        {
            // Value cell types without a case yield an empty string, so LocalizedName would be
            // empty for them.
            string nameCell = string.Empty;

            // Handle each item of value cell type enumeration
            switch (this.TypeOfValueCell)
            {
                case ValueCellTypes.Alphanumeric:
                    {
                        nameCell = Resources.AlphaNumericInput;
                        break;
                    }

                case ValueCellTypes.Bar:
                    {
                        nameCell = Resources.Bar;
                        break;
                    }

                case ValueCellTypes.Bitfield:
                    {
                        nameCell = Resources.Bitfield;
                        break;
                    }
                case ValueCellTypes.CheckButton:
                    {
                        nameCell = Resources.CheckButton;
                        break;
                    }
                case ValueCellTypes.Display:
                    {
                        nameCell = Resources.Display;
                        break;
                    }
                case ValueCellTypes.LED:
                    {
                        nameCell = Resources.LED;
                        break;
                    }
                case ValueCellTypes.OnOffButton:
                    {
                        nameCell = Resources.OnOffButton;
                        break;
                    }
                case ValueCellTypes.PushButton:
                    {
                        nameCell = Resources.PushButton;
                        break;
                    }
                case ValueCellTypes.SelectionBox:
                    {
                        nameCell = Resources.SelectionBox;
                        break;
                    }
                case ValueCellTypes.Slider:
                    {
                        nameCell = Resources.Slider;
                        break;
                    }
            }

            // Unlike ValueCellTypeDescription.ToString there is no fallback here, so an unknown
            // cell type gives an empty name instead of the type name.
            return nameCell;
        }

        #endregion Methods
    }
}
