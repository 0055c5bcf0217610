/*
 * Represents the whole variable array instrument in the navigator with its rows' infos as
 * children; selecting it also selects the focused row's node again, and the unconnected search
 * matches an instrument without rows.
 */
using System;

using torneTec.Common.VariableAccessLib;
using torneTec.Visualization.Instruments.Navigator;
using torneTec.Visualization.Instruments.VarArray.Navigator;
using torneTec.Visualization.Navigator;
using torneTec.Visualization.Searching;

namespace torneTec.Visualization.Instruments.MultiVariableArray.Navigator
{
    public class VariableArrayNavigatorInfo : ConnectableInstrumentNavigatorInfo, ISearchByUnconnected
    {
        private readonly VariableArrayInstrument instrument;

        public VariableArrayNavigatorInfo(VariableArrayInstrument instrument)
            : base(instrument)
        {
            this.instrument = instrument;
            Children = ((INavigatorInfosAccess)instrument.Rows).NavigatorInfos;
        }

        public override void Select()
        {
            base.Select();

            // Restore navigator selection
            if (instrument.SelectedRows != null)
            {
                // The focused row index is range-checked against the row count, so a negative
                // index or one past the end selects no row node.
                int rowIndex = instrument.VariableRowArray.GetIndexOfFocusedRow();
                if (rowIndex >= 0 && rowIndex < instrument.Rows.Count)
                {
                    var rna = instrument.Rows[rowIndex] as INavigatorInfoAccess;
                    if (rna?.NavigatorInfo is RowNavigatorInfo ni)
                    {
                        ni.NotificationSink.Select();
                    }
                }
            }
        }

        /// <summary>
        /// An empty row list counts as unconnected; a null instrument or row list gives false.
        /// </summary>
        public bool Search()
        {
            return instrument is { } inst
                && inst.Rows is { Count: 0 };
        }
    }
}
