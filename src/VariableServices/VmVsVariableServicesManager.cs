using System.Runtime.InteropServices;
using torneTec.Common.Types.Variables;
using torneTec.Common.VariableServices;
using torneTec.Common.VariableServicesInterfaces;
using torneTec.Common.BasicVarDesc;

namespace torneTec.VariablesManagementLibrary.VariableServices
{
    /// <summary>
    /// With ClassInterfaceType.None, COM clients see only the declared interfaces, with
    /// IVsVariableServicesManager as the default. New public members are not exposed through COM.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IVsVariableServicesManager))]
    public class VmVsVariableServicesManager : torneTec.Common.VariableServices.VariableServicesManager
    {
        private IVsVariablesManagement variablesManagement = null;
        /// <summary>
        /// This method is called right after the main tool access has been created (see CoVariablesManagementApplication constructor). The derived factory can overwrite this method
        /// in order to create its own tool specific implementation for VariableServices stuff.
        /// </summary>
        /// <returns>VS tool variables management access implementation.</returns>
        protected override IVsVariablesManagement CreateVariablesManagement()
        {
            // The instance is created once and cached, so every call returns the same
            // VmVsVariablesManagement.
            if(variablesManagement == null)
            {
                variablesManagement = new VmVsVariablesManagement();
            }
            return variablesManagement;
        }
    }
}
