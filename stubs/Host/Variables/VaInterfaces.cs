// Stand-in for the host framework: interfaces of the variable access library.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using torneTec.Common.DataTypes;

namespace torneTec.Common.VariableAccessLib
{
    /// <summary>Description of one platform variable.</summary>
    public interface IVaVariableInfo
    {
        string Name { get; }
        string Path { get; }
        BaseType DataType { get; }
        VaVariableCharacteristicsConstants VariableCharacteristics { get; }
        bool Readonly { get; }
        double Min { get; }
        double Max { get; }
        string Unit { get; }
        string Description { get; }
        /// <summary>Elements of an array variable (empty for scalars).</summary>
        IReadOnlyList<IVaVariableInfo> Elements { get; }
    }

    /// <summary>A variable info that lives on a device (platform) and has a full path.</summary>
    public interface IVaDeviceVariableInfo : IVaVariableInfo
    {
        /// <summary>The path the variable originally had (before a mapping); null if the same.</summary>
        string OriginPath { get; }
    }

    /// <summary>Gives the object that automation uses to name a connection (the path).</summary>
    public interface IVariablePathSerialization
    {
        object ConnectionAutomationObject { get; }
    }

    [Guid("6B0C0E52-3F27-4C1B-9B7B-0D3A8C5E2F11")]
    public interface IVaVariableInfos : IEnumerable
    {
        int Count { get; }
        void Add(IVaVariableInfo info);
        IVaVariableInfo Item(int index);
        IEnumerable<IVaVariableInfo> ToEnumerable();
    }

    /// <summary>Read or write access to one variable.</summary>
    public interface IVaVariableAccessor
    {
        IVaVariableInfo VariableInfo { get; }
        VaVariableAccessType AccessType { get; }
        object Read();
        void Write(object value);
    }

    /// <summary>The variables carried by a drag data object.</summary>
    public interface IVaVariableDataObject
    {
        IVaVariableInfos VariableInfos { get; }
    }

    public interface IVaVariableAccessManager
    {
        IVaVariableInfo GetVariableInfo(string path);
        IVaVariableInfo GetVariableInfo(object automationObject);
        object CreateInstance(Guid interfaceId);
        IVaVariableAccessor GetVariableAccessor(IVaVariableInfo info, VaVariableAccessType accessType);
        IVaVariableDataObject GetVariableDataObject(IDataObject data);
    }
}
