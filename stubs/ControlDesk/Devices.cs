// Stand-in for the host program (ControlDesk): the interfaces of its devices, device coordinator,
// modify handler, value stores, variable objects and licence set, and the read/write request item.
using System;
using System.Collections;
using torneTec.Common.BasicVarDesc;

namespace torneTec.Common.InterfaceDefinitions.DeviceInterfacesLib
{
    public interface _Device
    {
        string Name { get; }
        IVDVariableDescription VariableDescription { get; set; }
        string ECUImageFilePath { get; set; }
    }

    public interface IDeviceProperties2
    {
        int IsProperty(string name);
        void GetProperty(string name, out object value);
    }

    public interface IDeviceCalibration4
    {
        void RequestPermission(int flags, int magic);
        void ReturnPermission(int flags, int magic);
        void GetActiveMemoryImage(out int memoryImage);
        void GetMemoryImageId(int ident, out int memoryImage);
    }

    public interface IDeviceState
    {
        void GetState(int flags, out object state);
    }
}

namespace torneTec.COORDINAOTRINTERFACESLib2
{
    public interface _DeviceCoordinator
    {
        object QueryDeviceInterface(string deviceName);
        void InsertDeviceInfo(string deviceName, IVDVariableDescription variableDescription);
    }

    public interface _VariableRWItem
    {
        IVDVariable Variable { get; set; }
        object ConvertedValue { get; set; }
        object SourceValue { get; set; }
    }

    /// <summary>
    /// A read or write request for one variable.
    /// </summary>
    public class VariableRWItem : _VariableRWItem
    {
        public IVDVariable Variable { get; set; }
        public object ConvertedValue { get; set; }
        public object SourceValue { get; set; }
    }

    public interface _ModifyHandler
    {
        void ReadParameterSet(string deviceName, int inputMode, ref object items, out int result, int count);
        void WriteByVariables(string deviceName, int inputMode, ref object items, out int result);
        void CreateAndConfigureVS(IVDVariable variable, int count, out object valueStore, int reserve, int flags);
    }
}

namespace torneTec.ValueStoreKernelLib3
{
    using System.Collections;

    public interface IValueStore
    {
        object Value { get; set; }
        int XDimension { get; }
        int YDimension { get; }
        int ZDimension { get; }
        object ValueStores { get; }
    }

    public interface IValueStores : IEnumerable
    {
        void Clear();
        void Add(string keyName, IValueStore valueStore);
    }

    public interface IValueStoreInProc
    {
        object KeyName { get; }
    }
}

namespace torneTec.VOCOORDINAOTRLib
{
    public interface _VariableObjectCoordinator
    {
        object VariableSets { get; }
    }

    public interface _VariableSets : IEnumerable
    {
    }

    public interface _VariableSet
    {
        string DeviceName { get; }
        object GetVariableObject(string uniqueName);
    }

    public interface _VariableObject
    {
        object CalibrationObject { get; }
    }

    public interface _SimpleSignalValue
    {
        object CurrentValueConv { get; }
        object CurrentValueSrc { get; }
        int WriteCurrentValueConv(object value, int flags, out object error);
        int WriteCurrentValueSrc(object value, int flags, out object error);
    }
}

namespace torneTec.Common.LicenseSet
{
    public interface ILicenseInformations
    {
        void AddContainer(string container);
    }

    public interface ILicenseSet
    {
        ILicenseInformations Informations { get; }
        bool IsAvailable();
    }

    public interface ILicenseSetFactory
    {
        ILicenseSet Create();
    }
}
