/*
 * Exposes a row collection to the navigator as a list of navigator infos: indexing returns the
 * info each row carries, and enumeration walks the collection's own info list. It also keeps the
 * callback sink the navigator sets and starts expanded.
 */
using System.Collections;
using System.Collections.Generic;

using torneTec.Visualization.Instruments.Navigator;
using torneTec.Visualization.Instruments.VarArray.Navigator;
using torneTec.Visualization.Navigator;

namespace torneTec.Visualization.Instruments.MultiVariableArray.Navigator
{
    public class RowNavigatorInfos : INavigatorInfos
    {
        private readonly RowCollection rows;

        public bool Expanded { get; set; } = true;

        public RowNavigatorInfos(RowCollection rows)
        {
            this.rows = rows;
        }

        public int Count => rows.Count;

        internal INavigatorInfosCallback NavigatorInfosCallback { get; private set; }

        /// <summary>
        /// Each row must implement INavigatorInfoAccess, or the cast fails.
        /// </summary>
        public INavigatorInfo this[int index] => ((INavigatorInfoAccess)rows[index]).NavigatorInfo;

        public IEnumerator<INavigatorInfo> GetEnumerator() => new NavigatorInfoEnumerator(((INavigatorInfosAccess)rows).NavigatorInfos);

        public void SetNotificationSink(INavigatorInfosCallback sink)
        {
            NavigatorInfosCallback = sink;
        }

        IEnumerator IEnumerable.GetEnumerator() => new NavigatorInfoEnumerator(((INavigatorInfosAccess)rows).NavigatorInfos);
    }
}
