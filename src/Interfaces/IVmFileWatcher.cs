/*
 * Defines a COM-visible, IUnknown-based interface for a component that tracks variable
 * descriptions. Descriptions are added and removed, one can be replaced by another, and Terminate
 * takes no argument.
 */
namespace torneTec.VariablesManagementLibrary.Interfaces
{
    using System.Runtime.InteropServices;
    using System.Windows.Threading;

    using torneTec.Common.BasicVarDesc;

    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComVisible(true)]
    public interface IVmFileWatcher
    {
        void Add(IVDVariableDescription variableDescription);

        void Remove(IVDVariableDescription variableDescription);
        void UpdateVariableDescription(IVDVariableDescription oldVariableDescription, IVDVariableDescription newVariableDescription);
        void Terminate();
    }
}
