// Stand-in for the host framework: the header parts and their collections.
using System;
using System.Collections.Generic;

namespace torneTec.Visualization.Instruments.Header
{
    [Serializable]
    public class TextCell : ITextCell
    {
        private string text = string.Empty;

        public CellType CellType => CellType.TextCell;

        public HeaderConfiguration Configuration { get; } = new HeaderConfiguration();

        public HeaderDesign Design { get; } = new HeaderDesign();

        public CellAlignmentType AlignmentType { get; set; } = CellAlignmentType.Left;

        public string Text
        {
            get => this.text;
            set => this.text = value ?? string.Empty;
        }
    }

    [Serializable]
    public class HeaderCellCollection
    {
        private readonly List<IHeaderCell> cells = new List<IHeaderCell>();

        public int Count => this.cells.Count;

        public IEnumerable<IHeaderCell> All => this.cells;

        public IHeaderCell Add(CellType type)
        {
            IHeaderCell cell = type switch
            {
                CellType.TextCell => new TextCell(),
                _ => throw new ArgumentOutOfRangeException(nameof(type)),
            };
            this.cells.Add(cell);
            return cell;
        }

        public IHeaderCell Item(int index)
        {
            return this.cells[index];
        }
    }

    [Serializable]
    public class AreaLine : IAreaLine
    {
        public HeaderCellCollection Cells { get; } = new HeaderCellCollection();

        public HeaderConfiguration Configuration { get; } = new HeaderConfiguration();
    }

    [Serializable]
    public class AreaLineCollection
    {
        private readonly List<IAreaLine> lines = new List<IAreaLine>();

        public int Count => this.lines.Count;

        public IEnumerable<IAreaLine> All => this.lines;

        public IAreaLine Add()
        {
            AreaLine line = new AreaLine();
            this.lines.Add(line);
            return line;
        }

        public IAreaLine Item(int index)
        {
            return this.lines[index];
        }
    }

    [Serializable]
    public class Area : IArea
    {
        private int percentage = 100;

        public HeaderConfiguration Configuration { get; } = new HeaderConfiguration();

        public AreaLineCollection Lines { get; } = new AreaLineCollection();

        public int Percentage
        {
            get => this.percentage;
            set => this.percentage = Math.Max(0, Math.Min(100, value));
        }
    }

    [Serializable]
    public class AreaCollection
    {
        private readonly List<IArea> areas = new List<IArea>();

        public int Count => this.areas.Count;

        public IEnumerable<IArea> All => this.areas;

        public IArea Add()
        {
            Area area = new Area();
            this.areas.Add(area);
            return area;
        }

        public IArea Item(int index)
        {
            return this.areas[index];
        }
    }

    [Serializable]
    public class HeaderLine : IHeaderLine
    {
        public AreaCollection Areas { get; } = new AreaCollection();

        public HeaderConfiguration Configuration { get; } = new HeaderConfiguration();

        public HeaderDesign Design { get; } = new HeaderDesign();
    }

    [Serializable]
    public class HeaderLineCollection
    {
        private readonly List<IHeaderLine> lines = new List<IHeaderLine>();

        public int Count => this.lines.Count;

        public IEnumerable<IHeaderLine> All => this.lines;

        public IHeaderLine Add()
        {
            HeaderLine line = new HeaderLine();
            this.lines.Add(line);
            return line;
        }

        public IHeaderLine Item(int index)
        {
            return this.lines[index];
        }
    }

    /// <summary>The captions of an instrument (texts the host can show around it).</summary>
    [Serializable]
    public class CaptionCollection : List<string>
    {
    }
}
