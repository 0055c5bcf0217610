// Stand-in for the host framework: access manager and accessors over the variable platform.
using System;
using System.Linq;
using System.Windows.Forms;

namespace torneTec.Common.VariableAccessLib
{
    /// <summary>Reads and writes one platform variable.</summary>
    public class VariableAccessor : IVaVariableAccessor
    {
        public VariableAccessor(IVaVariableInfo info, VaVariableAccessType accessType)
        {
            this.VariableInfo = info ?? throw new ArgumentNullException(nameof(info));
            this.AccessType = accessType;
        }

        public IVaVariableInfo VariableInfo { get; }

        public VaVariableAccessType AccessType { get; }

        public object Read() => (this.VariableInfo as PlatformVariable)?.Value;

        public void Write(object value)
        {
            if (this.VariableInfo.Readonly)
            {
                throw new InvalidOperationException("The variable " + this.VariableInfo.Path + " is read-only.");
            }

            if (this.VariableInfo is PlatformVariable variable)
            {
                variable.Value = value;
            }
        }
    }

    /// <summary>The variables of a drag data object.</summary>
    public class VariableDataObject : IVaVariableDataObject
    {
        public VariableDataObject(IVaVariableInfos infos)
        {
            this.VariableInfos = infos ?? new VaVariableInfos();
        }

        public IVaVariableInfos VariableInfos { get; }
    }

    /// <summary>The access manager of a <see cref="VariablePlatform"/>.</summary>
    public class VariableAccessManager : IVaVariableAccessManager
    {
        /// <summary>The drag and clipboard format that carries variables.</summary>
        public const string VariableFormat = "torneTec Variable Information";

        public VariableAccessManager(VariablePlatform platform)
        {
            this.Platform = platform ?? throw new ArgumentNullException(nameof(platform));
        }

        public static VariableAccessManager Default { get; } = new VariableAccessManager(VariablePlatform.Default);

        public VariablePlatform Platform { get; }

        public IVaVariableInfo GetVariableInfo(string path) => this.Platform.GetVariable(path);

        public IVaVariableInfo GetVariableInfo(object automationObject)
        {
            switch (automationObject)
            {
                case null:
                    return null;
                case IVaVariableInfo info:
                    return info;
                case IVariablePathSerialization ps:
                    return this.GetVariableInfo(ps.ConnectionAutomationObject as string);
                default:
                    return this.GetVariableInfo(automationObject.ToString());
            }
        }

        public object CreateInstance(Guid interfaceId)
        {
            return interfaceId == typeof(IVaVariableInfos).GUID ? new VaVariableInfos() : null;
        }

        public IVaVariableAccessor GetVariableAccessor(IVaVariableInfo info, VaVariableAccessType accessType)
        {
            return info == null ? null : new VariableAccessor(info, accessType);
        }

        /// <summary>
        /// Reads the variables from drag data: the variable format holds an
        /// <see cref="IVaVariableInfos"/>, a single info, or paths (string or string[]).
        /// </summary>
        public IVaVariableDataObject GetVariableDataObject(IDataObject data)
        {
            var infos = new VaVariableInfos();
            object payload = data != null && data.GetDataPresent(VariableFormat) ? data.GetData(VariableFormat) : null;
            switch (payload)
            {
                case IVaVariableInfos list:
                    foreach (IVaVariableInfo info in list)
                    {
                        infos.Add(info);
                    }

                    break;
                case IVaVariableInfo single:
                    infos.Add(single);
                    break;
                case string path:
                    infos.Add(this.GetVariableInfo(path));
                    break;
                case string[] paths:
                    foreach (var info in paths.Select(p => this.GetVariableInfo(p)))
                    {
                        infos.Add(info);
                    }

                    break;
            }

            return new VariableDataObject(infos);
        }
    }
}
