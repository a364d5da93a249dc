// Stand-in for the host program (ControlDesk): namespaces of its assemblies that the library
// imports with a using directive but takes no member from. A namespace exists only with a type
// in it, so each holds one empty marker.
namespace torneTec.Common.UnitsAndConverters.BasicUC
{
    public static class BasicUnitsAndConverters { }
}

namespace torneTec.Common.UnitsAndConverters.ScaleConverters
{
    public static class ScaleConverters { }
}

namespace torneTec.Common.UnitsAndScaling.Automation
{
    public static class UnitsAndScalingAutomation { }
}

namespace torneTec.Common.DSCommon.DSLibrary
{
    public static class DSLibrary { }
}

namespace torneTec.Common.Types.Variables
{
    public static class VariableTypes { }
}

namespace torneTec.Common.InterfaceDefinitions.VariableDescriptionInterfaces
{
    public static class VariableDescriptionInterfaces { }
}

namespace torneTec.Common.LogicalExpressions
{
    public static class LogicalExpressions { }
}

namespace torneTec.Common.Dialogs
{
    public static class Dialogs { }
}
