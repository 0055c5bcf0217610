/*
 * Describes a row with a settable top and height, a read-only selection flag and visualization
 * state, single and multi selection, deselection and height fitting.
 */
namespace torneTec.Visualization.Instruments.MultiVariableArray
{
    public interface IRow
    {
        int Height { get; set; }
        bool IsSelected { get; }
        int Top { get; set; }
        VisualizationState VisualizationState { get; }

        void Deselect();
        void NotifyRowCollectionTopChanged();
        void OptimizeRowHeight();
        void OptimizeRowHeightTop();
        void Select();
        void SelectMulti();
    }
}
