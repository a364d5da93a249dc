/*
 * Defines a COM-visible, IUnknown-based interface for an editor window that is configured with an
 * IXFMainWindow and shown or hidden through a boolean flag.
 */
namespace torneTec.VariablesManagementLibrary
{
    using System.Runtime.InteropServices;
    using System.Windows;

    using torneTec.Common.VariableServicesInterfaces;
    using torneTec.Common.VDDatabaseEditor;
    using torneTec.XDeskFrameLib2;

    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IVMVDDatabaseEditorWindow
    {
        void Configure(IXFMainWindow mainWindow);
        void Show(bool visible);
    }
}
