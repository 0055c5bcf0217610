// Stand-in for the host framework: a list of variable infos and its extensions.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace torneTec.Common.VariableAccessLib
{
    public class VaVariableInfos : IVaVariableInfos
    {
        private readonly List<IVaVariableInfo> items = new List<IVaVariableInfo>();

        public VaVariableInfos()
        {
        }

        public VaVariableInfos(IEnumerable<IVaVariableInfo> infos)
        {
            this.items.AddRange(infos.Where(i => i != null));
        }

        public int Count => this.items.Count;

        public void Add(IVaVariableInfo info)
        {
            if (info != null)
            {
                this.items.Add(info);
            }
        }

        public IVaVariableInfo Item(int index) => this.items[index];

        public IEnumerable<IVaVariableInfo> ToEnumerable() => this.items.ToList();

        public IEnumerator GetEnumerator() => this.items.GetEnumerator();
    }

    public static class VariableInfoExtensions
    {
        /// <summary>
        /// Replaces array variables (those with elements) by their elements.
        /// </summary>
        /// <param name="extractArrays">Whether array variables are replaced by their elements.</param>
        /// <param name="recursive">Whether elements that are arrays themselves are expanded too.</param>
        public static IEnumerable<IVaVariableInfo> ExtractVariableInfos(this IEnumerable<IVaVariableInfo> infos, bool extractArrays, bool recursive)
        {
            if (infos == null)
            {
                yield break;
            }

            foreach (var info in infos)
            {
                if (info == null)
                {
                    continue;
                }

                if (extractArrays && info.Elements != null && info.Elements.Count > 0)
                {
                    var elements = recursive ? info.Elements.ExtractVariableInfos(true, true) : info.Elements;
                    foreach (var element in elements)
                    {
                        yield return element;
                    }
                }
                else
                {
                    yield return info;
                }
            }
        }

        public static IVaVariableInfos ExtractVariableInfos(this IVaVariableInfos infos, bool extractArrays, bool recursive)
        {
            return infos?.ToEnumerable().ExtractVariableInfos(extractArrays, recursive).ToVariableInfos();
        }

        public static IVaVariableInfos ToVariableInfos(this IEnumerable<IVaVariableInfo> infos)
        {
            return new VaVariableInfos(infos ?? Enumerable.Empty<IVaVariableInfo>());
        }
    }
}
