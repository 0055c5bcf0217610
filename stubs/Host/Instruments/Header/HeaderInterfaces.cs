// Stand-in for the host framework: the parts of an instrument header (lines, areas, area lines, cells)
// and their settings.
using System;
using System.Drawing;

namespace torneTec.Visualization.Instruments.Header
{
    public enum CellType
    {
        TextCell,
    }

    public enum CellAlignmentType
    {
        Left,
        Center,
        Right,
        UserDefined,
    }

    public enum ResizePolicy
    {
        Fixed,
        Preferred,
        Stretch,
    }

    /// <summary>Layout settings of a header part; a "ParentModeEnabled" flag means the parent's value is used.</summary>
    [Serializable]
    public class HeaderConfiguration
    {
        public bool Visible { get; set; } = true;

        public bool VisibleParentModeEnabled { get; set; } = true;

        public bool HasBorder { get; set; }

        public bool HasBorderParentModeEnabled { get; set; } = true;

        public ResizePolicy ResizePolicy { get; set; } = ResizePolicy.Preferred;

        public bool ResizePolicyParentModeEnabled { get; set; } = true;
    }

    /// <summary>Look of a header part; with FontParentModeEnabled the parent's font is used.</summary>
    [Serializable]
    public class HeaderDesign
    {
        public Font Font { get; set; }

        public bool FontParentModeEnabled { get; set; } = true;

        public Color ForeColor { get; set; } = SystemColors.ControlText;
    }

    public interface IHeaderCell
    {
        CellType CellType { get; }

        HeaderConfiguration Configuration { get; }

        HeaderDesign Design { get; }
    }

    public interface ITextCell : IHeaderCell
    {
        string Text { get; set; }

        CellAlignmentType AlignmentType { get; set; }
    }

    public interface IAreaLine
    {
        HeaderCellCollection Cells { get; }

        HeaderConfiguration Configuration { get; }
    }

    public interface IArea
    {
        HeaderConfiguration Configuration { get; }

        AreaLineCollection Lines { get; }

        int Percentage { get; set; }
    }

    public interface IHeaderLine
    {
        AreaCollection Areas { get; }

        HeaderConfiguration Configuration { get; }

        HeaderDesign Design { get; }
    }
}
