/*
 * Looks up devices by platform name through the device coordinator service and reads a platform's
 * image-based capability property.
 */
using torneTec.Common.InterfaceDefinitions;
using torneTec.Common.Types.Utilities;
using torneTec.COORDINAOTRINTERFACESLib2;
using torneTec.ProjectExperimentInternalLib5;
using System;
using torneTec.Common.InterfaceDefinitions.DeviceInterfacesLib;
using PlatformManagement = torneTec.InterfaceDefinitions.PlatformManagement;

namespace torneTec.VariablesManagementLibrary.Helpers
{
    internal static class PlatformManagementHelper
    {
        /// <summary>
        /// Fetched from ServiceAccess on every access rather than cached.
        /// </summary>
        public static _DeviceCoordinator DeviceCoordinator
        {
            get
            {
                return ServiceAccess.GetService<_DeviceCoordinator>();
            }
        }

        public static _Device GetPlatform(String platformName)
        {
            // Returns null when the coordinator's interface for that name is not a _Device.
            return DeviceCoordinator.QueryDeviceInterface(platformName) as _Device;
        }

        public static Boolean PlatformSupportsEcuImageFiles(String platformName)
        {
            Boolean supported = false;

            IDeviceProperties2 devProp2 = DeviceCoordinator.QueryDeviceInterface(platformName) as IDeviceProperties2;

            // True only when the device exposes IDeviceProperties2, the property exists and its
            // value is a Boolean; any other value type leaves the result false.
            if ((devProp2 != null) && (devProp2.IsProperty("CapabilityImageBased") != 0))
            {
                Object obj;
                devProp2.GetProperty("CapabilityImageBased", out obj);

                if (obj is Boolean)
                {
                    supported = Convert.ToBoolean(obj);
                }
            }

            return supported;
        }
    }
}
