/*
 * Holds the string keys used to serialize the variables management settings. Every key except the
 * first two has the same text as a property name of IVariablesManagementProperties.
 */
namespace torneTec.VariablesManagementLibrary
{
    /// <summary>
    /// constants for serialization identifier
    /// </summary>
    public struct PropertiesConstants
    {
        /// <summary>
        /// Unlike the keys below them, these two match no property name.
        /// </summary>
        public const string VariablesManagement = "VariablesManagement";
        public const string Properties = "Properties";
        public const string OperationButtons = "OperationButtons";
        public const string DisplaySubsystemsFirst = "DisplaySubsystemsFirst";
        public const string CollectVariablesFromSubgroups = "CollectVariablesFromSubgroups";
        public const string LastDirectory = "LastDirectory";
        public const string RebuildVariableDescriptionAction = "RebuildVariableDescriptionAction";
        /// <summary>
        /// The constant names drop the underscore, but the string values keep it, so they equal the
        /// property names exactly.
        /// </summary>
        public const string RebuildVariableDescriptionActionDownloadApplication = "RebuildVariableDescriptionAction_DownloadApplication";
        public const string RebuildVariableDescriptionActionForceOfflineMode = "RebuildVariableDescriptionAction_ForceOfflineMode";
    }
}
