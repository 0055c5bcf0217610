/*
 * Provides drag data for a variable array instrument in two formats, variable rows and variable
 * information. CreateDragDataMerger hands out a merger only while DragObject is set, and
 * InsertDragData later fills a merger by its format: variable information comes from the
 * instrument, while row data is the stored drag object itself, appended as it is.
 */
using System.Windows.Forms;

using torneTec.Visualization.DragAndDrop;

namespace torneTec.Visualization.Instruments.MultiVariableArray.Instrument
{
    public class DragDropManager : IDragDataProvider
    {
        private object dragObject;
        public static readonly string VariableRowFormat = "torneTec VariableRow Information";
        public static readonly string VariableInformation = "torneTec Variable Information";

        public VariableArrayInstrument VariableArrayInstrument { get; }


        internal DragDropManager(VariableArrayInstrument instrument)
        {
            VariableArrayInstrument = instrument;
        }

        public object DragObject
        {
            get => dragObject;
            set => dragObject = value;
        }

        public IDragDataMerger CreateDragDataMerger(string format)
        {
            IDragDataMerger dataMerger = null;
            // Without a current drag object no merger is created, and null is also returned for
            // any format other than the two supported ones.
            if (dragObject != null)
            {
                if (format == VariableInformation)
                {
                    dataMerger = VariableArrayInstrument.CreateDragDataMerger(format);
                }
                else if (format == VariableRowFormat)
                {
                    dataMerger = new DragDataMergerVariableArray(this);
                }
            }
            return dataMerger;
        }

        public string[] GetSupportedDragFormats() => new[] { VariableRowFormat, VariableInformation };

        public void InsertDragData(IDragDataMerger data)
        {
            if (data.Format == VariableInformation)
            {
                VariableArrayInstrument.FillDataMerger(data);
            }
            if (data.Format == VariableRowFormat)
            {
                data.Append(dragObject);
            }
        }
    }
}
