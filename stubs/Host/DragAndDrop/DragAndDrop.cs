// Stand-in for the host framework: drag & drop sources, data mergers and the clipboard container.
using System.Drawing;
using System.Windows.Forms;

namespace torneTec.Visualization.DragAndDrop
{
    /// <summary>Collects drag data of one format from several providers.</summary>
    public interface IDragDataMerger
    {
        string Format { get; }
        void Append(object data);
    }

    /// <summary>Something that offers drag data (an instrument part or a navigator item).</summary>
    public interface IDragDataProvider
    {
        string[] GetSupportedDragFormats();
        IDragDataMerger CreateDragDataMerger(string format);
        void InsertDragData(IDragDataMerger data);
    }

    /// <summary>A drag source that is told the outcome of the drop.</summary>
    public interface IContainerDragSource
    {
        void NotifyDropEffect(DragDropEffects effect);
    }

    /// <summary>The data object that drag sources fill.</summary>
    public interface IClipboardDataContainer
    {
        void SetData(string format, object data);
        void RegisterDragSource(string format, IContainerDragSource source);
    }

    public interface ISupportsDragObjects
    {
        void FillDataObject(ref IClipboardDataContainer container);
        void FillDataObject(ref IClipboardDataContainer container, Point point);
    }

    /// <summary>Base of the drag data mergers: each writes its data into the data object.</summary>
    public abstract class DragDataMerger : IDragDataMerger
    {
        public abstract string Format { get; }

        public virtual void Append(object data)
        {
        }

        public abstract void MergeIntoDataObject(DataObject target);
    }
}
