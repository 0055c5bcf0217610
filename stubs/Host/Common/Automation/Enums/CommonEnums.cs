// Stand-in for the host framework: enums shared by the host's instruments.
namespace torneTec.Common.Automation.Enums
{
    public enum AlignmentConstants
    {
        Center = 0,
    }

    public enum BevelStyleConstants
    {
        bevelNone = 0,
    }

    /// <summary>Result of a range check: in range, below the minimum, above the maximum.</summary>
    public enum RangeCheckState
    {
        Valid = 0,
        Underflow = 1,
        Overflow = 2,
    }

    /// <summary>Direction of the last value change; Old means no new value since the last check.</summary>
    public enum TendencyConstants
    {
        Old = 0,
        Up = 1,
        Down = 2,
        Equal = 3,
        NotEqual = 4,
    }

    /// <summary>How a text too long for its cell is shortened.</summary>
    public enum TextAbbreviationRule
    {
        /// <summary>The text is cut at the cell border.</summary>
        None = 0,

        /// <summary>The end of the text is replaced by an ellipsis.</summary>
        EndEllipsis = 1,

        /// <summary>The middle of a path is replaced by an ellipsis, keeping its last part.</summary>
        PathEllipsis = 2,

        /// <summary>The text is cut after the last whole word that fits, followed by an ellipsis.</summary>
        WordEllipsis = 3,
    }

    public enum SelectionBorderStyle
    {
    }

    public enum WriteMode
    {
    }
}
