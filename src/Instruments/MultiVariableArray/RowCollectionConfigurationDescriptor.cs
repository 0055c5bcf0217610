/*
 * Adapts a VariableRowCollection to the generic configuration dialog. Each row is shown through a
 * RowConfigurationDescriptor wrapping a RowConfigurationItem, and add, delete and move requests go
 * to the collection or to the row itself. Deleting several rows is bracketed by two calls.
 * BeginDeleteSelectedItems signals the start on the owning array and takes an UpdateLock.
 * EndDeleteSelectedItems signals the end and disposes the lock. These two calls are expected
 * around the individual Delete calls, in that order.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using torneTec.Visualization.PropertyGrid;

namespace torneTec.Visualization.Instruments.MultiVariableArray {
    internal class RowCollectionConfigurationDescriptor : ConfigurationCollectionDescriptor {
        /// <summary>
        /// Set only between BeginDeleteSelectedItems and EndDeleteSelectedItems, and null
        /// otherwise.
        /// </summary>
        private UpdateLock updateLock;

        public RowCollectionConfigurationDescriptor(IEnumerable collection)
            : base(collection) {
            this.SetAddItemInfo("Row");
        }

        public override IEnumerable<ConfigurationDescriptor> Items {
            get {
                var variableRowCollection = base.Instance as VariableRowCollection;

                if (variableRowCollection == null) {
                    return null;
                }

                // New wrappers are created on each read. RowConfigurationItem equality compares
                // the wrapped rows, so items from two reads still compare equal. Any other
                // collection type yields null.
                return variableRowCollection.Select(row => new RowConfigurationDescriptor(new RowConfigurationItem(row as VariableRow)));
            }
        }


        #region ConfigurationCollectionDescriptor members
        public override void Add(ConfigurationCollectionAddElementInfo infoText) {
            // parameter infoText wird nicht verwendet
            var col = base.Instance as VariableRowCollection;
            if (col != null) {
                col.Add();
            }
        }

        public override void BeginDeleteSelectedItems() {
            var col = base.Instance as VariableRowCollection;
            if (col != null) {
                col.VariableArray.FireMultiDeleteStarts();
                // The start signal is fired before the lock is taken.
                updateLock = new UpdateLock(col.VariableArray);
            }
        }

        public override void Delete(ConfigurationDescriptor descriptor) {
            var rowItem = descriptor.Instance as RowConfigurationItem;
            if (rowItem != null) {
                // The row removes itself; the collection is not changed here directly.
                rowItem.Row.Delete();
            }
        }

        public override void EndDeleteSelectedItems() {
            var col = base.Instance as VariableRowCollection;
            if (col != null) {
                // The end signal is fired before the lock is released. If no lock was taken, the
                // null check skips disposal.
                col.VariableArray.FireMultiDeleteEnded();
            }
            if (updateLock != null) {
                updateLock.Dispose();
                updateLock = null;
            }
        }

        public override bool IsAddSupported() {
            return true;
        }

        public override bool IsDeletingSupported(ConfigurationDescriptor descriptor) {
            return true;
        }

        /// <summary>
        /// Returns true even for the first or last row; no bound is checked here.
        /// </summary>
        public override bool IsMoveDownSupported(ConfigurationDescriptor descriptor) {
            return true;
        }

        public override bool IsMoveUpSupported(ConfigurationDescriptor descriptor) {
            return true;
        }

        public override void MoveDown(ConfigurationDescriptor descriptor) {
            var rowItem = descriptor.Instance as RowConfigurationItem;
            if (rowItem != null) {
                rowItem.Row.MoveDown();
            }
        }

        public override void MoveUp(ConfigurationDescriptor descriptor) {
            var rowItem = descriptor.Instance as RowConfigurationItem;
            if (rowItem != null) {
                rowItem.Row.MoveUp();
            }
        }
        #endregion
    }
}
