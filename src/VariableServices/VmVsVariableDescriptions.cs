using System;
using System.Runtime.InteropServices;
using torneTec.VariablesManagementLibrary.Automation;
using torneTec.VariablesManagementLibrary.Helpers;
using torneTec.Common.VariableServices.VariablesManagement;

namespace torneTec.VariablesManagementLibrary.VariableServices
{
    /// <summary>
    /// Provides indexed access to the variable descriptions files for a specific platform by name.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(torneTec.Common.VariableServicesInterfaces.IVsVariableDescriptions))]
    public class VmVsVariableDescriptions : VsVariableDescriptions
    {
        /// <summary>
        /// Returns the automation object for the variable descriptions of the platform.
        /// </summary>
        public override object AutomationObject
        {
            // Each read builds a new automation object, so callers do not share state between
            // reads.
            get
            {
                object res = null;
                // With no platform name set there is nothing to describe, and the getter returns
                // null.
                if (!String.IsNullOrEmpty(PlatformName))
                {
                    // Platforms that support ECU image files get the image-aware variant, which is
                    // not handed this collection.
                    if (PlatformManagementHelper.PlatformSupportsEcuImageFiles(PlatformName))
                    {
                        res = new XaImageSupportingVariableDescriptions() { Platform = PlatformName };
                    }
                    else
                    {
                        res = new XaVariableDescriptions(this) { Platform = PlatformName };
                    }
                }
                return res;
            }
        }
    }
}
