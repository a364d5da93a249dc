/*
 * Fetches four shared services on demand and keeps each in a static field, so every variable
 * object in the process reuses the same instances. Each getter resolves its service once through
 * ServiceAccess.GetService and then returns the stored reference. If a service cannot be resolved,
 * the getter throws a ServiceException with a message specific to that service. ShutDown clears
 * the stored references so that later accesses resolve again.
 */
using torneTec.COORDINAOTRINTERFACESLib2;
using torneTec.Common.LicenseSet;
using torneTec.Common.Types.Utilities;
using torneTec.VariablesManagementLibrary.Properties;
using torneTec.VOCOORDINAOTRLib;

namespace torneTec.VariablesManagementLibrary.Helpers
{
    /// <summary>
    /// An internal class of helper methods for easy access to common services.
    /// </summary>
    internal static class ReadServices
    {
        /// <summary>
        /// The cached service references are shared by all callers; null means either not yet
        /// resolved or cleared by ShutDown.
        /// </summary>
        private static _DeviceCoordinator deviceCoordinator;
        private static _ModifyHandler modifyHandler;
        private static _VariableObjectCoordinator variableObjectCoordinator;
        private static ILicenseSetFactory licenseSetFactory;

        /// <summary>
        /// The services property for the device coordinator.
        /// </summary>
        internal static _DeviceCoordinator DeviceCoordinator
        {
            get
            {
                // The lookup runs on first access and again after ShutDown. A null lookup result
                // is stored but then thrown on, so the field stays null and the next access
                // retries instead of returning null.
                if (deviceCoordinator == null)
                {
                    deviceCoordinator = ServiceAccess.GetService<_DeviceCoordinator>();
                    if (deviceCoordinator == null)
                    {
                        throw new ServiceException(Resources.ToolautomationErrorDeviceCoordinator);
                    }
                }

                return deviceCoordinator;
            }

            // This setter is private and is only used by ShutDown, through the property, to reset
            // the cache.
            private set
            {
                deviceCoordinator = value;
            }
        }

        /// <summary>
        /// The services property for the modify handler.
        /// </summary>
        internal static _ModifyHandler ModifyHandler
        {
            get
            {
                if (modifyHandler == null)
                {
                    modifyHandler = ServiceAccess.GetService<_ModifyHandler>();
                    if (modifyHandler == null)
                    {
                        throw new ServiceException(Resources.ToolautomationErrorModifyHandler);
                    }
                }

                return modifyHandler;
            }

            private set
            {
                modifyHandler = value;
            }
        }

        /// <summary>
        /// The services property for the Variable Object Coordinator.
        /// </summary>
        internal static _VariableObjectCoordinator VariableObjectCoordinator
        {
            get
            {
                if (variableObjectCoordinator == null)
                {
                    variableObjectCoordinator = ServiceAccess.GetService<_VariableObjectCoordinator>();
                    if (variableObjectCoordinator == null)
                    {
                        throw new ServiceException(Resources.ToolautomationErrorVariableObjectCoordinator);
                    }
                }

                return variableObjectCoordinator;
            }

            private set
            {
                variableObjectCoordinator = value;
            }
        }

        /// <summary>
        /// The services property for the license set factory.
        /// </summary>
        internal static ILicenseSetFactory LicenseSetFactory
        {
            get
            {
                // Each license check made by a variable (its license flag is still false) obtains
                // the factory here, so the lookup cost is paid once per process rather than per
                // check.
                if (licenseSetFactory == null)
                {
                    licenseSetFactory = ServiceAccess.GetService<ILicenseSetFactory>();
                    if (licenseSetFactory == null)
                    {
                        throw new ServiceException(Resources.ToolautomationErrorLicenseSetFactory);
                    }
                }

                return licenseSetFactory;
            }

            private set
            {
                licenseSetFactory = value;
            }
        }

        /// <summary>
        /// Clearing all four fields makes the next getter call on each property fetch a fresh
        /// service rather than reuse a reference held from before shutdown.
        /// </summary>
        internal static void ShutDown()
        {
            DeviceCoordinator = null;
            ModifyHandler = null;
            VariableObjectCoordinator = null;
            LicenseSetFactory = null;
        }
    }
}
