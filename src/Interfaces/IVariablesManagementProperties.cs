/*
 * Defines the COM-visible settings of the variables management: four plain values, an enumerated
 * rebuild action and two flags that sit beside that action.
 */
namespace torneTec.VariablesManagementLibrary.Interfaces
{
    using System.Runtime.InteropServices;

    using torneTec.VariablesManagementLibrary.Helpers;

    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IVariablesManagementProperties
    {
        bool OperationButtons { get; set; }
        bool DisplaySubsystemsFirst { get; set; }
        bool CollectVariablesFromSubgroups { get; set; }
        string LastDirectory { get; set; }
        RebuildVariableDescriptionActionEnum RebuildVariableDescriptionAction { get; set; }
        bool RebuildVariableDescriptionAction_DownloadApplication { get; set; }
        bool RebuildVariableDescriptionAction_ForceOfflineMode { get; set; }
    }

    /// <summary>
    /// The enum values are set explicitly because COM clients see them as numbers. Reordering the
    /// members would change what each number means.
    /// </summary>
    [ComVisible(true)]
    public enum RebuildVariableDescriptionActionEnum
    {
        DO_NOTHING = 0,
        ASK_USER = 1,
        RELOAD_VARIABLE_DESCRIPTION = 2
    }
}
