using torneTec.Visualization.Instruments.MultiVariableArray.Properties;

namespace torneTec.Visualization.Instruments.MultiVariableArray
{
    /// <summary>
    /// Class for add infomation and to get a description of <see cref="torneTec.Model.Visualization.ValueCell" /> instances within
    /// the user interface.
    /// </summary>
    internal class ValueCellTypeDescription
    {
        #region Attributes

        /// <summary>
        /// Type of value cell as enumeration type.
        /// </summary>
        private readonly ValueCellTypes cellType;

        #endregion Attributes

        #region Constructors

        /// <summary>
        /// Constructor for value cell type information.
        /// </summary>
        /// <param name="cellType">
        /// Enumeration type of the value cell.
        /// </param>
        public ValueCellTypeDescription(ValueCellTypes cellType)
        {
            // Store cell type
            this.cellType = cellType;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets type of value cell as enumeration type.
        /// </summary>
        public ValueCellTypes CellType
        {
            // The value is read-only after construction, so the Tag of a menu item always names
            // the same cell type.
            get
            {
                return this.cellType;
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Gets the description of the property as string.
        /// </summary>
        /// <returns>
        /// Localizable description of the property.
        /// </returns>
        public override string ToString()
        {
            // The returned text is the caption shown for each cell type; it uses the same resource
            // strings as ColumnTypeWrapper.GetLocalizedValueCellName, so the two lists should stay
            // in step.
            switch (this.cellType)
            {
                case ValueCellTypes.Alphanumeric:
                    {
                        return Resources.AlphaNumericInput;
                    }

                case ValueCellTypes.Bitfield:
                    {
                        return Resources.Bitfield;
                    }

                case ValueCellTypes.LED:
                    {
                        return Resources.LED;
                    }

                case ValueCellTypes.Bar:
                    {
                        return Resources.Bar;
                    }

                case ValueCellTypes.Slider:
                    {
                        return Resources.Slider;
                    }

                case ValueCellTypes.CheckButton:
                    {
                        return Resources.CheckButton;
                    }

                case ValueCellTypes.PushButton:
                    {
                        return Resources.PushButton;
                    }

                case ValueCellTypes.OnOffButton:
                    {
                        return Resources.OnOffButton;
                    }

                case ValueCellTypes.SelectionBox:
                    {
                        return Resources.SelectionBox;
                    }

                case ValueCellTypes.Display:
                    {
                        return Resources.Display;
                    }

                // A cell type without a case falls back to the type name rather than returning an
                // empty caption.
                default:
                    {
                        return base.ToString();
                    }
            }
        }

        #endregion Methods
    }
}
