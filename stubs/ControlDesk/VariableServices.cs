// Stand-in for the host program (ControlDesk): the variable services interfaces
// (torneTec.Common.VariableServicesInterfaces and its browser and filter expressions).
using System.Collections;
using torneTec.Common.BasicVarDesc;

namespace torneTec.Common.VariableServicesInterfaces
{
    using torneTec.Common.VariableServicesInterfaces.VariableBrowser;

    public interface IVsVariableDescription
    {
        IVDVariableDescription VariableDescription { get; }
        object AutomationObject { get; }
        void Export(string targetFile);
    }

    public interface IVsPlatformVariableDescription
    {
        string PlatformName { get; }
        void AssignPlatform(string platformName);
        void Unassign();
    }

    public interface IVsVariableDescriptions : IEnumerable
    {
        int Count { get; }
        string PlatformName { get; }
        object AutomationObject { get; }
        IVsVariableDescription Item(int index);
    }

    public interface IVsVariableDescriptionsEx : IVsVariableDescriptions
    {
        IVsVariableDescriptions Import(string fileName);
    }

    public interface IVsVariablesManagement
    {
        IVsVariableDescriptionsEx VariableDescriptions { get; }
        IVsVariableBrowser VariableBrowser { get; }
        IVsVariableDescriptions GetVariableDescriptionsForPlatform(string platformName);
        IVsVariableDescriptions GetPlatformVariableDescriptions(string platformName);
    }

    public interface IVsVariableServicesManager
    {
        IVsVariablesManagement VariablesManagement { get; }
    }
}

namespace torneTec.Common.VariableServicesInterfaces.FilterExpressions
{
    public interface IVsFilterExpression
    {
        string Name { get; }
    }

    public interface IVsVariableFilterExpression
    {
        IVsFilterExpression FilterExpression { get; set; }
    }

    public interface IVsFilterManager
    {
        IEnumerable FilterExpressions { get; }
    }
}

namespace torneTec.Common.VariableServicesInterfaces.VariableBrowser
{
    using torneTec.Common.VariableServicesInterfaces.FilterExpressions;

    public interface IVsVariableBrowser
    {
        void SelectVariables(IVDVariables variables);
        IVDVariables SelectedVariables { get; }
        IVsFilterManager FilterManager { get; }
    }
}
