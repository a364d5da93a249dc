// Stand-in for the host program (ControlDesk): its devices (a plain device per platform with
// properties, state, memory pages and values), the device coordinator, the modify handler,
// value stores, the variable object coordinator and the licence set, which refuses every container.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using torneTec.Common.BasicVarDesc;
using torneTec.Common.InterfaceDefinitions.DeviceInterfacesLib;
using torneTec.Common.LicenseSet;
using torneTec.ValueStoreKernelLib3;
using torneTec.VOCOORDINAOTRLib;

namespace torneTec.COORDINAOTRINTERFACESLib2
{
    /// <summary>
    /// A plain device: properties, a state, memory pages, permissions and the values written to it.
    /// </summary>
    public class Device : _Device, IDeviceProperties2, IDeviceCalibration4, IDeviceState
    {
        public const int StateOffline = 0;
        public const int StateOnline = 256;

        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public Device(string name)
        {
            Name = name;
            State = StateOffline;
            WorkingPage = 1;
            ReferencePage = 0;
        }

        public string Name { get; private set; }
        public IVDVariableDescription VariableDescription { get; set; }
        public string ECUImageFilePath { get; set; }
        public int State { get; set; }
        public int WorkingPage { get; set; }
        public int ReferencePage { get; set; }
        public int Permissions { get; private set; }
        public Dictionary<string, object> Values { get; } = new Dictionary<string, object>();

        public IDictionary<string, object> Properties
        {
            get { return properties; }
        }

        public int IsProperty(string name)
        {
            return properties.ContainsKey(name) ? 1 : 0;
        }

        public void GetProperty(string name, out object value)
        {
            properties.TryGetValue(name, out value);
        }

        public void RequestPermission(int flags, int magic)
        {
            Permissions++;
        }

        public void ReturnPermission(int flags, int magic)
        {
            Permissions--;
        }

        public void GetActiveMemoryImage(out int memoryImage)
        {
            memoryImage = WorkingPage;
        }

        public void GetMemoryImageId(int ident, out int memoryImage)
        {
            memoryImage = ReferencePage;
        }

        public void GetState(int flags, out object state)
        {
            state = State;
        }
    }

    /// <summary>
    /// The host's platforms.
    /// </summary>
    public class DeviceCoordinator : _DeviceCoordinator
    {
        private readonly Dictionary<string, Device> devices = new Dictionary<string, Device>();

        public Device AddDevice(string name)
        {
            Device device = new Device(name);
            devices.Add(name, device);
            return device;
        }

        public object QueryDeviceInterface(string deviceName)
        {
            Device device;
            devices.TryGetValue(deviceName ?? string.Empty, out device);
            return device;
        }

        /// <summary>Puts the platform's device info into the description's user data.</summary>
        public void InsertDeviceInfo(string deviceName, IVDVariableDescription variableDescription)
        {
            IVDUserData userData = variableDescription as IVDUserData;
            if (userData != null && devices.ContainsKey(deviceName ?? string.Empty))
            {
                DataObjectsClass dataObjects = (DataObjectsClass)userData.DataObjects;
                dataObjects.RemoveAll(o => o is IVDDeviceInfo);
                dataObjects.Add(new DeviceInfoClass(deviceName));
            }
        }
    }

    /// <summary>
    /// Holds the value set on it; its dimensions are the sizes it was configured with, else those of its value.
    /// </summary>
    public class ValueStore : IValueStore, IValueStoreInProc
    {
        private readonly int[] sizes;

        public ValueStore(params int[] sizes)
        {
            this.sizes = sizes;
        }

        public object Value { get; set; }

        public object KeyName { get; set; }

        public int XDimension
        {
            get { return Dimension(0); }
        }

        public int YDimension
        {
            get { return Dimension(1); }
        }

        public int ZDimension
        {
            get { return Dimension(2); }
        }

        public object ValueStores { get; set; }

        private int Dimension(int index)
        {
            if (sizes.Length > 0)
            {
                return index < sizes.Length ? sizes[index] : 0;
            }
            Array array = Value as Array;
            return array == null || array.Rank <= index ? 0 : array.GetLength(index);
        }
    }

    /// <summary>
    /// The sub-stores of a composite value store, each under its key name.
    /// </summary>
    public class ValueStoreCollection : List<ValueStore>, IValueStores
    {
        public void Add(string keyName, IValueStore valueStore)
        {
            ValueStore store = (ValueStore)valueStore;
            store.KeyName = keyName;
            Add(store);
        }
    }

    /// <summary>
    /// Reads and writes variable values of a device.
    /// </summary>
    public class ModifyHandler : _ModifyHandler
    {
        private readonly DeviceCoordinator coordinator;

        public ModifyHandler(DeviceCoordinator coordinator)
        {
            this.coordinator = coordinator;
        }

        public void ReadParameterSet(string deviceName, int inputMode, ref object items, out int result, int count)
        {
            Device device = (Device)coordinator.QueryDeviceInterface(deviceName);
            result = device == null ? 1 : 0;
            foreach (_VariableRWItem item in ((object[])items).Cast<_VariableRWItem>())
            {
                object value;
                if (device == null || !device.Values.TryGetValue(item.Variable.UniqueName, out value))
                {
                    result = 1;
                    continue;
                }
                item.ConvertedValue = new ValueStore { Value = value };
                item.SourceValue = new ValueStore { Value = value };
            }
        }

        public void WriteByVariables(string deviceName, int inputMode, ref object items, out int result)
        {
            Device device = (Device)coordinator.QueryDeviceInterface(deviceName);
            result = device == null ? 1 : 0;
            foreach (_VariableRWItem item in ((object[])items).Cast<_VariableRWItem>())
            {
                IValueStore store = (item.ConvertedValue ?? item.SourceValue) as IValueStore;
                if (device != null && store != null)
                {
                    device.Values[item.Variable.UniqueName] = store.Value;
                }
            }
        }

        public void CreateAndConfigureVS(IVDVariable variable, int count, out object valueStore, int reserve, int flags)
        {
            IVDValueBlock block = variable as IVDValueBlock;
            IVDCurve curve = variable as IVDCurve;
            IVDMap map = variable as IVDMap;
            ValueStore store = block != null ? new ValueStore(block.Dimensions.Cast<int>().ToArray()) : new ValueStore();
            if (curve != null || map != null)
            {
                ValueStoreCollection subStores = new ValueStoreCollection();
                subStores.Add("FNC_VALUES", curve != null
                    ? new ValueStore(curve.XAxis.MaximumNumberOfAxisPoints)
                    : new ValueStore(map.XAxis.MaximumNumberOfAxisPoints, map.YAxis.MaximumNumberOfAxisPoints));
                store.ValueStores = subStores;
            }
            if (map != null)
            {
                // A map's own value: x axis, y axis, function values and the two axis sizes.
                store.Value = new object[5];
            }
            valueStore = store;
        }
    }

    /// <summary>
    /// The host's variable objects: calculated variables; the stand-in holds none.
    /// </summary>
    public class VariableObjectCoordinator : _VariableObjectCoordinator, _VariableSets
    {
        public object VariableSets
        {
            get { return this; }
        }

        public IEnumerator GetEnumerator()
        {
            return Enumerable.Empty<_VariableSet>().GetEnumerator();
        }
    }
}

namespace torneTec.Common.LicenseSet
{
    using System.Collections.Generic;

    /// <summary>
    /// Stands in for the licence server: every container is refused, always.
    /// </summary>
    public class LicenseSetFactory : ILicenseSetFactory
    {
        public ILicenseSet Create()
        {
            return new RefusingLicenseSet();
        }

        private class RefusingLicenseSet : ILicenseSet, ILicenseInformations
        {
            private readonly List<string> containers = new List<string>();

            public ILicenseInformations Informations
            {
                get { return this; }
            }

            public void AddContainer(string container)
            {
                containers.Add(container);
            }

            public bool IsAvailable()
            {
                return false;
            }
        }
    }
}
