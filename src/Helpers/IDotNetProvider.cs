/*
 * Exposes to COM an IUnknown-based interface that returns managed objects typed as plain object.
 * It also adds rasters and icon indices, and connects or removes connections to other components.
 */
namespace torneTec.VariablesManagementLibrary.Helpers
{
    using System.Runtime.InteropServices;

    using torneTec.Common.BasicVarDesc;

    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IDotNetProvider
    {
        object GetIXaVariables(IVDVariables variables);
        object GetVariablesManagementProperties();
        void AddRasterFromUserData(IVDVariableDescription variableDescription);
        void ConnectToOtherComponents();
        void RemoveComponentConnections();
        void AddIconIndex(string icon, int index);
    }
}
