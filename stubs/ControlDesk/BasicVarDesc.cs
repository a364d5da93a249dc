// Stand-in for the host program (ControlDesk): the V-Model variable-description interfaces
// (torneTec.Common.BasicVarDesc) and their constants.
using System;
using System.Collections;

namespace torneTec.Common.BasicVarDesc
{
    #region Constants

    public enum VDVariableTypeConstants
    {
        sd_VTC_Value = 1,
        VAR_PARAMETER = sd_VTC_Value,
        sd_VTC_Logical = 2,
        sd_VTC_Text = 3,
        sd_VTC_Calculated = 4,
        VAR_CALCULATED = sd_VTC_Calculated,
        sd_VTC_Array = 5,
        VAR_COMMON_AXIS = sd_VTC_Array,
        sd_VTC_StaticArray = 6,
        VAR_BLOCK = sd_VTC_StaticArray,
        sd_VTC_DynamicArray = 7,
        VAR_MEASUREMENT_MATRIX = sd_VTC_DynamicArray,
        sd_VTC_ArbitraryArray = 8,
        sd_VTC_String = 9,
        VAR_STRING = sd_VTC_String,
        sd_VTC_Map = 10,
        VAR_CHARACTISTIC_MAP = sd_VTC_Map,
        sd_VTC_Generic = 11,
        VAR_MEASUREMENT = sd_VTC_Generic,
        sd_VTC_Curve = 12,
        VAR_CURVE = sd_VTC_Curve,
        VAR_RESCALE_AXIS = 13,
        VAR_VERTICAL_CURVE = 14,
        VdAxisStandard = 15,
        VdAxisCurveX = 16,
        VdAxisCurveY = 17,
        VdAxisCurveZ = 18,
    }

    public enum VDAccessibilityConstants
    {
        sd_VAC_ReadWrite = 0,
        xaReadWrite = sd_VAC_ReadWrite,
        sd_VAC_ReadOnly = 1,
        xaReadOnly = sd_VAC_ReadOnly,
        VDAccessibilityConstReadOnly = sd_VAC_ReadOnly,
        sd_VAC_WriteOnly = 2,
        xaWriteOnly = sd_VAC_WriteOnly,
    }

    public enum VDVariableDescriptionTypeConstants
    {
        VDVariableDescriptionTypeMain = 1,
        VDVariableDescriptionTypeGroup = 2,
        VDVariableDescriptionTypeSub = 3,
    }

    [Flags]
    public enum VDVariableDescriptionOptionsFlags
    {
        isNone = 0,
        isDisableHistoryTracking = 1,
    }

    [Flags]
    public enum VDRelatedFileFlags
    {
        VDRelatedFileFlagNone = 0,
        VDRelatedFileFlagMainFile = 1,
    }

    public enum VDMetaInformationVisibilityConstants
    {
        Hidden = 0,
        Visible = 1,
    }

    public enum VDUnitTypeConstants
    {
        vduUnitNone = 0,
        vduUnitRate = 1,
    }

    public enum VDRasterTypeConstants
    {
        vdRasterTypeNone = 0,
        vdRasterTypePeriodic = 1,
        vdRasterTypeEvent = 2,
    }

    #endregion

    #region Interfaces

    public interface IVDVariable
    {
        string UniqueName { get; }
        VDVariableTypeConstants Type { get; }
        VDAccessibilityConstants Accessibility { get; }
        IVDVariableDescription VariableDescription { get; }
    }

    public interface IVDAxis : IVDVariable
    {
        int MaximumNumberOfAxisPoints { get; }
    }

    public interface IVDFixedAxis : IVDAxis
    {
    }

    public interface IVDStandardAxis : IVDAxis
    {
    }

    public interface IVDSharedAxis : IVDAxis
    {
    }

    public interface IVDCurve : IVDVariable
    {
        IVDAxis XAxis { get; }
        IVDVariable FunctionValues { get; }
    }

    public interface IVDMap : IVDVariable
    {
        IVDAxis XAxis { get; }
        IVDAxis YAxis { get; }
        IVDVariable FunctionValues { get; }
    }

    public interface IVDMeasurementArray : IVDVariable
    {
        torneTec.Common.DataTypes.ILongs Dimensions { get; }
    }

    public interface IVDValueBlock : IVDVariable
    {
        torneTec.Common.DataTypes.ILongs Dimensions { get; }
    }

    public interface IVDVariables : IEnumerable
    {
        int Count { get; }
        IVDVariable Item(object index);
    }

    public interface Variables : IVDVariables
    {
    }

    public interface IVDDeviceInfo
    {
        string Name { get; }
    }

    public interface IVDDataObjects : IEnumerable
    {
        int Count { get; }
        void Add(object dataObject);
    }

    public interface IVDUserData
    {
        IVDDataObjects DataObjects { get; }
    }

    public interface IVDRelatedFile
    {
        string FilePathName { get; set; }
        string FileType { get; set; }
        object FileFlagsBitfieldSafe { get; set; }
        object FileDateSafe { get; }
        DateTime FileDate { get; set; }
        object CreatedBySafe { get; set; }
    }

    public interface RelatedFile : IVDRelatedFile
    {
    }

    public interface IVDRelatedFiles : IEnumerable
    {
        int Count { get; }
        IVDRelatedFile Item(int index);
        IVDRelatedFile Add(IVDRelatedFile relatedFile);
    }

    public interface RelatedFiles : IVDRelatedFiles
    {
    }

    public interface MetaInformation
    {
        int ID { get; }
        string Name { get; set; }
        object Value { get; set; }
        VDAccessibilityConstants Accessibility { get; set; }
        VDMetaInformationVisibilityConstants Visibility { get; }
    }

    public interface IVDInformation
    {
        string Name { get; set; }
        VDVariableDescriptionTypeConstants Type { get; }
        int OptionsBitfieldSafe { get; }
        IEnumerable MetaInformations { get; }
        object EPROMIdentifierSafe { get; }
        string EPROMIdentifier { get; set; }
        object EPROMIdentifierAddressSafe { get; }
        string EPROMIdentifierAddress { get; set; }
    }

    public interface RasterInfo
    {
        string Name { get; set; }
        VDUnitTypeConstants UnitType { get; set; }
        string Description { get; set; }
        int RasterID { get; set; }
        VDRasterTypeConstants RasterType { get; set; }
        double Rate { get; set; }
        int Temporary { get; set; }
    }

    public interface IVDRasterInfos : IEnumerable
    {
        int Count { get; }
        RasterInfo Add(RasterInfo rasterInfo);
    }

    public interface IVDVariableDescription
    {
        IVDInformation Information { get; }
        IVDRelatedFiles RelatedFiles { get; }
        IVDVariables Variables { get; }
        IVDRasterInfos RasterInfos { get; }
        int Active { get; }
        void Activate();
        void Deactivate();
    }

    public interface VariableDescription : IVDVariableDescription
    {
    }

    public interface IVDVariableDescriptionGroup : IVDVariableDescription
    {
        IVDVariableDescriptions VariableDescriptions { get; }
    }

    public interface IVDVariableDescriptions : IEnumerable
    {
        int Count { get; }
        VariableDescription Item(object index);
    }

    public interface VariableDescriptions : IVDVariableDescriptions
    {
        [System.Runtime.CompilerServices.IndexerName("ItemAt")]
        object this[object index] { get; }
        void Add(VariableDescription variableDescription);
        void Remove(object index);
    }

    public interface IVDDatabaseFiles : IEnumerable
    {
        int Count { get; }
    }

    public interface Database
    {
        IVDInformation Information { get; }
        VariableDescriptions VariableDescriptions { get; }
        IVDDatabaseFiles DatabaseFiles { get; }
        void Open(string fileName);
        void Save(string fileName);
    }

    public interface DatabaseManager
    {
        Database CurrentDatabase { get; }
    }

    #endregion
}

namespace torneTec.Common.DataTypes
{
    /// <summary>
    /// A list of integers, as the V-Model gives array dimensions.
    /// </summary>
    public interface ILongs : System.Collections.IEnumerable
    {
        int Count { get; }
        int Item(int index);
    }
}
