// Stand-in for the host framework: internal automation interfaces that the base instrument implements.
using torneTec.Common.Automation.Enums;

namespace torneTec.Visualization.Automation.Internal
{
    public interface IInstrumentCoreInternal
    {
        bool Active { get; set; }

        string CustomData { get; set; }

        object CustomProperties { get; }

        string Description { get; set; }

        bool IsMainItem { get; set; }

        string LayoutName { get; }

        string Name { get; set; }

        object Parent { get; }

        IRectangle Position { get; }

        object ProcessControl { get; }

        object Script { get; }

        bool Selected { get; }

        SelectionBorderStyle SelectionBorderStyle { get; set; }

        string ToolTip { get; set; }

        string TypeName { get; }

        int UniqueID { get; }

        void Delete();

        void Deselect();

        void Redraw();

        void Select();

        void SelectMulti();
    }

    public interface ISupportsBorderInternal
    {
        IViBorder Border { get; }
    }

    public interface ISupportsCustomColorInternal
    {
        bool UseCustomColors { get; set; }
    }

    public interface ISupportsCustomFontInternal
    {
        bool UseCustomFonts { get; set; }
    }

    public interface IZOrderInternal
    {
        void MoveDown();

        void MoveToBottom();

        void MoveToTop();

        void MoveUp();
    }
}
