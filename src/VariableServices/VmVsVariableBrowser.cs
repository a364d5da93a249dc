using torneTec.Common.VariableServicesInterfaces.VariableBrowser;
using torneTec.Common.VariableServicesInterfaces.FilterExpressions;
using torneTec.Common.BasicVarDesc;
using torneTec.VariablesManagementLibrary.Helpers;
using System.Runtime.InteropServices;

namespace torneTec.VariablesManagementLibrary.VariableServices
{
    /// <summary>
    /// The variable browser is a visual component that lets the user browse and filter for variables.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IVsVariableBrowser))]
    public partial class VmVsVariableBrowser : IVsVariableBrowser
    {
        /// <summary>
        /// Selects the variables in the variable browser.
        /// </summary>
        /// <param name="variables">The variables.</param>
        public void SelectVariables(IVDVariables variables)
        {
            // The selection is not stored in this class; it is passed to the helper, which is also
            // where SelectedVariables reads it back.
            VariableSelectionControlHelper.VSCSelectVariablesNet(variables);
        }

        /// <summary>
        /// Gets the selected variables.
        /// </summary>
        /// <value>
        /// The selected variables.
        /// </value>
        public IVDVariables SelectedVariables
        {
            // Each read queries the helper again; this getter caches nothing.
            get { return VariableSelectionControlHelper.VSCGetSelectedVariablesNet(); }
        }
    }
}
