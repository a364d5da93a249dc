/*
 * Implements internal variables-management properties for automation by going through helpers on
 * every access. The display-identifier flag reads and writes the variable selection control's
 * options, while the file formats and the updated action are new objects on every get.
 */
using torneTec.Common.VDConverterManager;
using torneTec.VariablesManagement.Automation;

namespace torneTec.VariablesManagementLibrary.Automation
{
    public partial class XaVariablesManagement
    {
        bool ToolAutomation.ControlDeskNG.Internal.IXaVariablesManagementInternal.ShowDisplayIdentifierEnabled
        {
            get
            {
                // Nothing is stored here: both get and set call VSCGetOptionsNet and work on the
                // options object it returns.
                return Helpers.VariableSelectionControlHelper.VSCGetOptionsNet().ShowDisplayIdentifier;
            }
            set
            {
                Helpers.VariableSelectionControlHelper.VSCGetOptionsNet().ShowDisplayIdentifier = value;
            }
        }

        IVmVariableDescriptionFileFormats ToolAutomation.ControlDeskNG.Internal.IXaVariablesManagementInternal.VariableDescriptionFileFormats
        {
            get
            {
                // The explicit cast throws InvalidCastException when the converter manager's
                // ConverterInformations is not an IVDConverterInformations.
                return new VmVariableDescriptionFileFormats((IVDConverterInformations)Helpers.VarDescHelper.Instance.ConverterManager.ConverterInformations);
            }
        }

        ToolAutomation.ControlDeskNG.IXaVariableDescriptionUpdatedAction ToolAutomation.ControlDeskNG.Internal.IXaVariablesManagementInternal.VariableDescriptionUpdatedAction
        {
            get
            {
                // Two reads give two distinct action objects.
                return new XaVariableDescriptionUpdatedAction();
            }
        }
    }

    /// <summary>
    /// The variable description file formats that the converter manager offers.
    /// </summary>
    public class VmVariableDescriptionFileFormats : IVmVariableDescriptionFileFormats
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="converterInformations">The converters of the converter manager.</param>
        public VmVariableDescriptionFileFormats(IVDConverterInformations converterInformations)
        {
            ConverterInformations = converterInformations;
        }

        /// <summary>
        /// The converters of the converter manager, one a file format.
        /// </summary>
        public IVDConverterInformations ConverterInformations { get; private set; }
    }
}
