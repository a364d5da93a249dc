/*
 * Declares three COM-visible, IUnknown-based interfaces for a variable description. The first
 * initialises it with a property set and gets or sets the underlying item. The second has one
 * callback for each file property that can change, and the third holds the file path, date, type
 * and creator as strings.
 */
namespace torneTec.VariablesManagementLibrary
{
    using System.Runtime.InteropServices;

    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComVisible(true)]
    public interface IVariableDescriptionInit
    {
        void Init(IVariableDescriptionProperties properties);
        /// <summary>
        /// The item is typed as object, so COM callers need no shared type to pass it.
        /// </summary>
        void SetVariableDescription(object navigatoritem);
        object GetVariableDescription();
    }

    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComVisible(true)]
    public interface IVariableDescriptionNotify
    {
        void OnVariableDescriptionFilePathNameChanged();
        void OnVariableDescriptionFileDateChanged();
        void OnVariableDescriptionFileTypeChanged();
        void OnVariableDescriptionFileCreatedByChanged();
    }

    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComVisible(true)]
    public interface IVariableDescriptionProperties
    {
        string VariableDescriptionFilePathName {  get; set; }

        /// <summary>
        /// The date is kept as a string, so its format is left to the implementer.
        /// </summary>
        string VariableDescriptionFileDate { get; set; }

        string VariableDescriptionFileType { get; set; }

        string VariableDescriptionFileCreatedBy { get; set; }
    }
}
