/*
 * Batches layout work for a MultiVarArray: each lock increments UpdateReferenceCount on creation,
 * and Dispose decrements it.
 */
using System;

namespace torneTec.Visualization.Instruments.MultiVariableArray
{
    public class UpdateLock : IDisposable
    {
        public UpdateLock(MultiVarArray multiVarArray)
        {
            VariableArray = multiVarArray;
            VariableArray.UpdateReferenceCount++;
        }

        MultiVarArray VariableArray { get; }
        #region IDisposable Members

        public void Dispose()
        {
            // Only the last open lock resets the count to 0 and repositions rows and columns, then
            // adjusts the scroll area; at a count of 0, Dispose does nothing.
            if (VariableArray.UpdateReferenceCount == 1)
            {
                VariableArray.UpdateReferenceCount = 0;

                VariableArray.Rows.RepositionRows(false);
                VariableArray.Columns.RepositionColumns(false);
                VariableArray.AdjustScrollArea();
            }
            else if (VariableArray.UpdateReferenceCount > 1)
            {
                VariableArray.UpdateReferenceCount--;
            }
        }

        #endregion
    }
}
