using torneTec.Common.Types.Utilities;
using torneTec.Common.VariableServicesInterfaces.FilterExpressions;

namespace torneTec.VariablesManagementLibrary.VariableServices
{
    public partial class VmVsVariableBrowser
    {
        /// <summary>
        /// Gets the filter manager of the application.
        /// </summary>
        public IVsFilterManager FilterManager
        {
            // The service is resolved on every access; nothing is cached in the browser.
            get { return ServiceAccess.GetService<IVsFilterManager>(); }
        }
    }
}
