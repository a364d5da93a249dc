using torneTec.ToolAutomation.ControlDeskNG;
using torneTec.ToolAutomation.ControlDeskNG.Internal;

namespace torneTec.VariablesManagementLibrary.Automation.Interfaces
{
    /// <summary>
    /// The internal access to the variable descriptions of a platform that supports ECU image files.
    /// </summary>
    public interface IXaImageSupportingVariableDescriptionsInternal : IXaVariableDescriptionsInternal
    {
        /// <summary>
        /// Adds a variable description together with its ECU image file.
        /// </summary>
        /// <param name="fullName">The full path of the variable description file.</param>
        /// <param name="imageFullName">The full path of the ECU image file.</param>
        /// <returns>The added active variable description.</returns>
        IXaActiveVariableDescription AddWithImage(string fullName, string imageFullName);
    }
}
