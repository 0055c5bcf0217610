/*
 * Walks a CellCollection by position for non-generic foreach. The index starts before the first
 * cell, MoveNext advances it while a next position exists, and Current reads the collection's
 * indexer at that index.
 */
using System.Collections;

namespace torneTec.Visualization.Instruments.MultiVariableArray {
    /// <summary>
    /// Simple non generic enumerator for <see cref="CellCollection"/>. Read-only.
    /// </summary>
    public class CellCollectionEnumerator : IEnumerator {
        private readonly CellCollection collection;
        private int index = -1;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="collection"></param>
        public CellCollectionEnumerator(CellCollection collection) {
            this.collection = collection;
        }

        public object Current {
            get { return collection[index]; }
        }

        public bool MoveNext() {
            // Count is read on every call, so the bound follows the collection's current size.
            // Reset returns the index to before the first cell.
            if(collection.Count > index+1) {
                index++;
                return true;
            }
            return false;
        }

        public void Reset() {
            index = -1;
        }
    }
}
