// Stand-in for the host program (ControlDesk): its automation type library
// (torneTec.ToolAutomation.ControlDeskNG, .Internal and .COMEvents), with the members
// that the VariablesManagement library implements and calls.
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace torneTec.ToolAutomation.ControlDeskNG
{
    public enum VariableType
    {
        sd_TAVT_Value = 1,
        sd_TAVT_Logical = 2,
        sd_TAVT_Text = 3,
        sd_TAVT_CalculatedVariable = 4,
        sd_TAVT_ArbitraryArray = 5,
        sd_TAVT_String = 6,
        sd_TAVT_Map = 7,
        VariableTypeMap = sd_TAVT_Map,
        sd_TAVT_ScalarCurve = 8,
        sd_TAVT_Curve = 9,
        xaCurve = sd_TAVT_Curve,
    }

    public enum AxisType
    {
        AxisStandard = 0,
        Common = 1,
        VARIABLE_GRID_AXIS_FIXED = 2,
    }

    public enum UpdateVariableDescriptionBehavior
    {
        UpdateVariableDescriptionBehavior_DoNothing = 0,
        UpdateVariableDescriptionBehavior_AskUser = 1,
        UpdateVariableDescriptionBehavior_Reload = 2,
    }

    public interface IXaVariableIdentifier
    {
        string UniqueName { get; }
        string PlatformName { get; }
        string RasterName { get; }
        string StorageName { get; }
    }

    public interface IXaVariables
    {
        long Count { get; }
        IEnumerator GetEnumerator();
        object Item(object Identifier);
        bool Contains(string UniqueName);
    }

    public interface IXaDataSets
    {
    }

    public interface IXaVariableDescription
    {
        bool Active { get; }
        string Name { get; }
        string FullName { get; }
        IXaActiveVariableDescription Activate();
        void Remove();
    }

    public interface IXaActiveVariableDescription
    {
        IXaDataSets DataSets { get; }
        string Name { get; }
        string FullName { get; }
        IXaVariables Variables { get; }
        void Reload();
        void Replace(string FullName);
    }

    public interface IXaVariableDescriptions
    {
        int Count { get; }
        IEnumerator GetEnumerator();
        IXaVariableDescription Item(object Index);
        bool Contains(string Name);
        IXaActiveVariableDescription Add(string FullName);
    }

    public interface IXaImageSupportingVariableDescriptions
    {
        int Count { get; }
        IEnumerator GetEnumerator();
        IXaVariableDescription Item(object Index);
        bool Contains(string Name);
        IXaActiveVariableDescription Add(string FullName);
        IXaActiveVariableDescription AddWithImage(string FullName, string ImageFullName);
    }

    public interface IXaSize2D
    {
        int X { get; }
        int Y { get; }
    }

    public interface IXaParameterVariable
    {
        IXaVariableIdentifier Identifier { get; }
        VariableType Type { get; }
        object ValueSource { get; set; }
        object ValueConverted { get; set; }
        bool IsWritable { get; }
        bool IsReadable { get; }
    }

    public interface IXaMeasurementVariable
    {
        IXaVariableIdentifier Identifier { get; }
        VariableType Type { get; }
        object ValueSource { get; set; }
        object ValueConverted { get; set; }
        bool IsWritable { get; }
        bool IsReadable { get; }
    }

    public interface IXaStringVariable
    {
        IXaVariableIdentifier Identifier { get; }
        VariableType Type { get; }
        object ValueSource { get; set; }
        object ValueConverted { get; set; }
        bool IsWritable { get; }
        bool IsReadable { get; }
    }

    public interface IXaCalculatedVariable
    {
        IXaVariableIdentifier Identifier { get; }
        VariableType Type { get; }
        object ValueSource { get; set; }
        object ValueConverted { get; set; }
        bool IsWritable { get; }
        bool IsReadable { get; }
    }

    public interface IXaCurveVariable
    {
        object Axis { get; }
        IXaVectorVariable FunctionValues { get; }
        IXaVariableIdentifier Identifier { get; }
        VariableType Type { get; }
        object ValueSource { get; set; }
        object ValueConverted { get; set; }
        bool IsWritable { get; }
        bool IsReadable { get; }
    }

    public interface IXaMapVariable
    {
        IXaMatrixVariable FunctionValues { get; }
        object XAxis { get; }
        object YAxis { get; }
        IXaVariableIdentifier Identifier { get; }
        VariableType Type { get; }
        object ValueSource { get; set; }
        object ValueConverted { get; set; }
        bool IsWritable { get; }
        bool IsReadable { get; }
    }

    public interface IXaMeasurementArrayVariable
    {
        int[] Sizes { get; }
        IXaVariableIdentifier Identifier { get; }
        VariableType Type { get; }
        object ValueSource { get; set; }
        object ValueConverted { get; set; }
        bool IsWritable { get; }
        bool IsReadable { get; }
    }

    public interface IXaValueBlockVariable
    {
        int[] Sizes { get; }
        IXaVariableIdentifier Identifier { get; }
        VariableType Type { get; }
        object ValueSource { get; set; }
        object ValueConverted { get; set; }
        bool IsWritable { get; }
        bool IsReadable { get; }
    }

    public interface IXaCommonAxisVariable
    {
        AxisType AxisType { get; }
        int Size { get; }
        IXaVariableIdentifier Identifier { get; }
        VariableType Type { get; }
        object ValueSource { get; set; }
        object ValueConverted { get; set; }
        bool IsWritable { get; }
        bool IsReadable { get; }
    }

    public interface IXaFixedAxis
    {
        AxisType AxisType { get; }
        int Size { get; }
        object ValueConverted { get; }
        object ValueSource { get; }
    }

    public interface IXaStandardAxis
    {
        AxisType AxisType { get; }
        int Size { get; }
        object ValueConverted { get; set; }
        object ValueSource { get; set; }
    }

    public interface IXaVectorVariable
    {
        object ValueSource { get; set; }
        object ValueConverted { get; set; }
        int Size { get; }
    }

    public interface IXaMatrixVariable
    {
        object ValueSource { get; set; }
        object ValueConverted { get; set; }
        IXaSize2D Size { get; }
    }

    public interface IXaVariableDescriptionUpdatedAction
    {
        UpdateVariableDescriptionBehavior UpdateVariableDescriptionBehavior { get; set; }
        bool DownloadApplicationImage { get; set; }
        bool ForceOfflineMode { get; set; }
    }

    public interface IXaVariablesManagement
    {
        bool OperationButtonsVisible { get; set; }
        bool SubsystemFirstEnabled { get; set; }
        bool CollectVariablesInRootEnabled { get; set; }
        bool ShowDisplayIdentifierEnabled { get; set; }
        torneTec.VariablesManagement.Automation.IVmVariableDescriptionFileFormats VariableDescriptionFileFormats { get; }
        IXaVariableDescriptionUpdatedAction VariableDescriptionUpdatedAction { get; }
    }

    public delegate void IXaVariablesManagementEvents_VariableDescriptionAdded_EventHandler(IXaVariableDescription VariableDescription);
    public delegate void IXaVariablesManagementEvents_VariableDescriptionActivated_EventHandler(IXaVariableDescription VariableDescription);
    public delegate void IXaVariablesManagementEvents_VariableDescriptionDeactivated_EventHandler(IXaVariableDescription VariableDescription);
    public delegate void IXaVariablesManagementEvents_VariableDescriptionReloaded_EventHandler(IXaVariableDescription VariableDescription);
    public delegate void IXaVariablesManagementEvents_VariableDescriptionReloading_EventHandler(IXaVariableDescription VariableDescription, string FullPath);
    public delegate void IXaVariablesManagementEvents_VariableDescriptionRemoving_EventHandler(IXaVariableDescription VariableDescription);
    public delegate void IXaVariablesManagementEvents_VariableDescriptionReplaced_EventHandler(IXaVariableDescription VariableDescription);
    public delegate void IXaVariablesManagementEvents_VariableDescriptionReplacing_EventHandler(IXaVariableDescription VariableDescription, string FullPath);

    public interface IXaVariablesManagementEvents
    {
        event IXaVariablesManagementEvents_VariableDescriptionAdded_EventHandler VariableDescriptionAdded;
        event IXaVariablesManagementEvents_VariableDescriptionActivated_EventHandler VariableDescriptionActivated;
        event IXaVariablesManagementEvents_VariableDescriptionDeactivated_EventHandler VariableDescriptionDeactivated;
        event IXaVariablesManagementEvents_VariableDescriptionReloaded_EventHandler VariableDescriptionReloaded;
        event IXaVariablesManagementEvents_VariableDescriptionReloading_EventHandler VariableDescriptionReloading;
        event IXaVariablesManagementEvents_VariableDescriptionRemoving_EventHandler VariableDescriptionRemoving;
        event IXaVariablesManagementEvents_VariableDescriptionReplaced_EventHandler VariableDescriptionReplaced;
        event IXaVariablesManagementEvents_VariableDescriptionReplacing_EventHandler VariableDescriptionReplacing;
    }
}

namespace torneTec.ToolAutomation.ControlDeskNG.COMEvents
{
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IXaVariablesManagementEvents
    {
        void VariableDescriptionAdded(object VariableDescription);
        void VariableDescriptionActivated(object VariableDescription);
        void VariableDescriptionDeactivated(object VariableDescription);
        void VariableDescriptionReloaded(object VariableDescription);
        void VariableDescriptionReloading(object VariableDescription, string FullPath);
        void VariableDescriptionRemoving(object VariableDescription);
        void VariableDescriptionReplaced(object VariableDescription);
        void VariableDescriptionReplacing(object VariableDescription, string FullPath);
    }
}

namespace torneTec.ToolAutomation.ControlDeskNG.Internal
{
    using torneTec.ToolAutomation.ControlDeskNG;

    public interface IXaVariableIdentifierInternal : IXaVariableIdentifier
    {
        new string UniqueName { get; }
        new string PlatformName { get; }
        new string RasterName { get; }
        new string StorageName { get; }
    }

    public interface IXaVariableBaseInternal
    {
        IXaVariableIdentifierInternal Identifier { get; }
        VariableType Type { get; }
        object ValueSource { get; set; }
        object ValueConverted { get; set; }
        bool IsWritable { get; }
        bool IsReadable { get; }
    }

    public interface IXaVariablesInternal
    {
        long Count { get; }
        IEnumerator GetEnumerator();
        object Item(object identifier);
        bool Contains(string uniqueName);
    }

    public interface IXaVariableDescriptionInternal
    {
        bool Active { get; }
        string Name { get; }
        string FullName { get; }
        IXaActiveVariableDescription Activate();
        void Remove();
    }

    public interface IXaActiveVariableDescriptionInternal
    {
        IXaDataSets DataSets { get; }
        string Name { get; }
        string FullName { get; }
        IXaVariables Variables { get; }
        void Reload();
        void Replace(string fullName);
    }

    public interface IXaVariableDescriptionsInternal
    {
        int Count { get; }
        IEnumerator GetEnumerator();
        IXaVariableDescription Item(object index);
        bool Contains(string name);
        IXaActiveVariableDescription Add(string fullName);
    }

    public interface IXaSize2DInternal : IXaSize2D
    {
        new int X { get; }
        new int Y { get; }
    }

    public interface IXaParameterVariableInternal : IXaVariableBaseInternal, IXaParameterVariable
    {
    }

    public interface IXaMeasurementVariableInternal : IXaVariableBaseInternal, IXaMeasurementVariable
    {
    }

    public interface IXaStringVariableInternal : IXaVariableBaseInternal
    {
    }

    public interface IXaCalculatedVariableInternal : IXaVariableBaseInternal
    {
    }

    public interface IXaAxisBaseInternal : IXaVariableBaseInternal
    {
        AxisType AxisType { get; }
        int Size { get; }
    }

    public interface IXaCommonAxisVariableInternal : IXaAxisBaseInternal
    {
    }

    public interface IXaFixedAxisInternal : IXaAxisBaseInternal
    {
        new object ValueConverted { get; }
        new object ValueSource { get; }
    }

    public interface IXaStandardAxisInternal : IXaAxisBaseInternal
    {
        new object ValueConverted { get; set; }
        new object ValueSource { get; set; }
    }

    public interface IXaVectorVariableInternal : IXaVectorVariable
    {
        new object ValueSource { get; set; }
        new object ValueConverted { get; set; }
        new int Size { get; }
    }

    public interface IXaMatrixVariableInternal : IXaMatrixVariable
    {
        new object ValueSource { get; set; }
        new object ValueConverted { get; set; }
        new IXaSize2DInternal Size { get; }
    }

    public interface IXaCurveVariableInternal : IXaVariableBaseInternal
    {
        object Axis { get; }
        IXaVectorVariableInternal FunctionValues { get; }
    }

    public interface IXaMapVariableInternal : IXaVariableBaseInternal
    {
        IXaMatrixVariableInternal FunctionValues { get; }
        object XAxis { get; }
        object YAxis { get; }
    }

    public interface IXaMeasurementArrayVariableInternal : IXaVariableBaseInternal
    {
        int[] Sizes { get; }
    }

    public interface IXaValueBlockVariableInternal : IXaVariableBaseInternal
    {
        int[] Sizes { get; }
    }

    public interface IXaVariableDescriptionUpdatedActionInternal
    {
        UpdateVariableDescriptionBehavior UpdateVariableDescriptionBehavior { get; set; }
        bool DownloadApplicationImage { get; set; }
        bool ForceOfflineMode { get; set; }
    }

    public interface IXaVariablesManagementInternal
    {
        bool OperationButtonsVisible { get; set; }
        bool SubsystemFirstEnabled { get; set; }
        bool CollectVariablesInRootEnabled { get; set; }
        bool ShowDisplayIdentifierEnabled { get; set; }
        torneTec.VariablesManagement.Automation.IVmVariableDescriptionFileFormats VariableDescriptionFileFormats { get; }
        IXaVariableDescriptionUpdatedAction VariableDescriptionUpdatedAction { get; }
    }
}

namespace torneTec.VariablesManagement.Automation
{
    /// <summary>
    /// The variable description file formats of the automation type library; no member is called.
    /// </summary>
    public interface IVmVariableDescriptionFileFormats
    {
    }
}
