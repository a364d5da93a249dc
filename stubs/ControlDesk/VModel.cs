// Stand-in for the host program (ControlDesk): the V-Model objects (torneTec.Common.BasicVarDesc):
// the process's current database, its descriptions, their files, user data and variables.
using System;
using System.Collections;
using System.Collections.Generic;
using torneTec.Common.DataTypes;

namespace torneTec.Common.BasicVarDesc
{
    public class LongsClass : ILongs
    {
        private readonly int[] values;

        public LongsClass(params int[] values)
        {
            this.values = values;
        }

        public int Count
        {
            get { return values.Length; }
        }

        public int Item(int index)
        {
            return values[index];
        }

        public IEnumerator GetEnumerator()
        {
            return values.GetEnumerator();
        }
    }

    /// <summary>A variable of any kind.</summary>
    public class VDVariableClass : IVDVariable
    {
        public VDVariableClass(string uniqueName, VDVariableTypeConstants type, VDAccessibilityConstants accessibility)
        {
            UniqueName = uniqueName;
            Type = type;
            Accessibility = accessibility;
        }

        public string UniqueName { get; private set; }
        public VDVariableTypeConstants Type { get; private set; }
        public VDAccessibilityConstants Accessibility { get; set; }
        public IVDVariableDescription VariableDescription { get; set; }
    }

    public class VDAxisClass : VDVariableClass, IVDAxis
    {
        public VDAxisClass(string uniqueName, VDVariableTypeConstants type, VDAccessibilityConstants accessibility, int points)
            : base(uniqueName, type, accessibility)
        {
            MaximumNumberOfAxisPoints = points;
        }

        public int MaximumNumberOfAxisPoints { get; private set; }
    }

    public class VDFixedAxisClass : VDAxisClass, IVDFixedAxis
    {
        public VDFixedAxisClass(string uniqueName, VDAccessibilityConstants accessibility, int points)
            : base(uniqueName, VDVariableTypeConstants.VAR_RESCALE_AXIS, accessibility, points)
        {
        }
    }

    public class VDStandardAxisClass : VDAxisClass, IVDStandardAxis
    {
        public VDStandardAxisClass(string uniqueName, VDVariableTypeConstants type, VDAccessibilityConstants accessibility, int points)
            : base(uniqueName, type, accessibility, points)
        {
        }
    }

    public class VDSharedAxisClass : VDAxisClass, IVDSharedAxis
    {
        public VDSharedAxisClass(string uniqueName, VDAccessibilityConstants accessibility, int points)
            : base(uniqueName, VDVariableTypeConstants.VAR_COMMON_AXIS, accessibility, points)
        {
        }
    }

    public class VDCurveClass : VDVariableClass, IVDCurve
    {
        public VDCurveClass(string uniqueName, VDAccessibilityConstants accessibility, IVDAxis xAxis)
            : base(uniqueName, VDVariableTypeConstants.VAR_CURVE, accessibility)
        {
            XAxis = xAxis;
            FunctionValues = new VDVariableClass(uniqueName, VDVariableTypeConstants.sd_VTC_Array, accessibility);
        }

        public IVDAxis XAxis { get; private set; }
        public IVDVariable FunctionValues { get; private set; }
    }

    public class VDMapClass : VDVariableClass, IVDMap
    {
        public VDMapClass(string uniqueName, VDAccessibilityConstants accessibility, IVDAxis xAxis, IVDAxis yAxis)
            : base(uniqueName, VDVariableTypeConstants.VAR_CHARACTISTIC_MAP, accessibility)
        {
            XAxis = xAxis;
            YAxis = yAxis;
            FunctionValues = new VDVariableClass(uniqueName, VDVariableTypeConstants.sd_VTC_Array, accessibility);
        }

        public IVDAxis XAxis { get; private set; }
        public IVDAxis YAxis { get; private set; }
        public IVDVariable FunctionValues { get; private set; }
    }

    public class VDArrayClass : VDVariableClass, IVDMeasurementArray, IVDValueBlock
    {
        public VDArrayClass(string uniqueName, VDVariableTypeConstants type, VDAccessibilityConstants accessibility, params int[] dimensions)
            : base(uniqueName, type, accessibility)
        {
            Dimensions = new LongsClass(dimensions);
        }

        public ILongs Dimensions { get; private set; }
    }

    public class VariablesClass : List<IVDVariable>, Variables
    {
        public IVDVariable Item(object index)
        {
            if (index is string)
            {
                return Find(v => v.UniqueName == (string)index);
            }
            int i = Convert.ToInt32(index);
            return (i >= 0 && i < Count) ? this[i] : null;
        }
    }

    public class DeviceInfoClass : IVDDeviceInfo
    {
        public DeviceInfoClass(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public class DataObjectsClass : List<object>, IVDDataObjects
    {
        void IVDDataObjects.Add(object dataObject)
        {
            Add(dataObject);
        }
    }

    public class RelatedFileClass : RelatedFile
    {
        public string FilePathName { get; set; }
        public string FileType { get; set; }
        public object FileFlagsBitfieldSafe { get; set; }
        public object CreatedBySafe { get; set; }
        private DateTime? fileDate;

        public object FileDateSafe
        {
            get { return fileDate; }
        }

        public DateTime FileDate
        {
            get { return fileDate ?? DateTime.MinValue; }
            set { fileDate = value; }
        }
    }

    public class RelatedFilesClass : List<IVDRelatedFile>, RelatedFiles
    {
        public IVDRelatedFile Item(int index)
        {
            return this[index];
        }

        IVDRelatedFile IVDRelatedFiles.Add(IVDRelatedFile relatedFile)
        {
            Add(relatedFile);
            return relatedFile;
        }
    }

    public class MetaInformationClass : MetaInformation
    {
        public MetaInformationClass(int id, string name, object value, VDMetaInformationVisibilityConstants visibility)
        {
            ID = id;
            Name = name;
            Value = value;
            Visibility = visibility;
            Accessibility = VDAccessibilityConstants.xaReadWrite;
        }

        public int ID { get; private set; }
        public string Name { get; set; }
        public object Value { get; set; }
        public VDAccessibilityConstants Accessibility { get; set; }
        public VDMetaInformationVisibilityConstants Visibility { get; private set; }
    }

    public class InformationClass : IVDInformation
    {
        private readonly List<MetaInformation> metaInformations = new List<MetaInformation>();

        public string Name { get; set; }
        public VDVariableDescriptionTypeConstants Type { get; set; }
        public int OptionsBitfieldSafe { get; set; }
        public string EPROMIdentifier { get; set; }
        public string EPROMIdentifierAddress { get; set; }

        public IEnumerable MetaInformations
        {
            get { return metaInformations; }
        }

        public List<MetaInformation> MetaInformationList
        {
            get { return metaInformations; }
        }

        public object EPROMIdentifierSafe
        {
            get { return EPROMIdentifier; }
        }

        public object EPROMIdentifierAddressSafe
        {
            get { return EPROMIdentifierAddress; }
        }
    }

    public class RasterInfoClass : RasterInfo
    {
        public string Name { get; set; }
        public VDUnitTypeConstants UnitType { get; set; }
        public string Description { get; set; }
        public int RasterID { get; set; }
        public VDRasterTypeConstants RasterType { get; set; }
        public double Rate { get; set; }
        public int Temporary { get; set; }
    }

    public class RasterInfosClass : List<RasterInfo>, IVDRasterInfos
    {
        RasterInfo IVDRasterInfos.Add(RasterInfo rasterInfo)
        {
            Add(rasterInfo);
            return rasterInfo;
        }
    }

    /// <summary>A variable description: a main, group or sub description.</summary>
    public class VariableDescriptionClass : VariableDescription, IVDVariableDescriptionGroup, IVDUserData
    {
        private readonly VariablesClass variables = new VariablesClass();

        public VariableDescriptionClass(string name, VDVariableDescriptionTypeConstants type)
        {
            Information = new InformationClass { Name = name, Type = type };
            RelatedFiles = new RelatedFilesClass();
            RasterInfos = new RasterInfosClass();
            DataObjects = new DataObjectsClass();
            VariableDescriptions = new VariableDescriptionsClass();
        }

        public InformationClass Info
        {
            get { return (InformationClass)Information; }
        }

        public IVDInformation Information { get; private set; }
        public IVDRelatedFiles RelatedFiles { get; private set; }
        public IVDRasterInfos RasterInfos { get; private set; }
        public IVDDataObjects DataObjects { get; private set; }
        public IVDVariableDescriptions VariableDescriptions { get; private set; }
        public int Active { get; set; }

        public IVDVariables Variables
        {
            get { return variables; }
        }

        /// <summary>Adds a variable; it and the axes of a curve or map belong to this description.</summary>
        public void AddVariable(VDVariableClass variable)
        {
            variable.VariableDescription = this;
            IVDCurve curve = variable as IVDCurve;
            IVDMap map = variable as IVDMap;
            foreach (IVDAxis axis in new[] { curve?.XAxis, map?.XAxis, map?.YAxis })
            {
                if (axis is VDVariableClass)
                {
                    ((VDVariableClass)axis).VariableDescription = this;
                }
            }
            variables.Add(variable);
        }

        public void Activate()
        {
            Active = 1;
        }

        public void Deactivate()
        {
            Active = 0;
        }
    }

    public class VariableDescriptionsClass : List<VariableDescription>, VariableDescriptions
    {
        public VariableDescription Item(object index)
        {
            if (index is string)
            {
                return Find(v => v.Information.Name == (string)index);
            }
            if (index is VariableDescription)
            {
                return Contains((VariableDescription)index) ? (VariableDescription)index : null;
            }
            int i = Convert.ToInt32(index);
            return (i >= 0 && i < Count) ? base[i] : null;
        }

        [System.Runtime.CompilerServices.IndexerName("ItemAt")]
        public object this[object index]
        {
            get { return Item(index); }
        }

        void VariableDescriptions.Remove(object index)
        {
            VariableDescription item = Item(index);
            if (item != null)
            {
                Remove(item);
            }
        }
    }

    public class DatabaseFilesClass : List<string>, IVDDatabaseFiles
    {
    }

    /// <summary>The process's current database.</summary>
    public class DatabaseClass : Database
    {
        private readonly VariableDescriptionsClass variableDescriptions = new VariableDescriptionsClass();
        private readonly DatabaseFilesClass databaseFiles = new DatabaseFilesClass();
        private readonly InformationClass information = new InformationClass { Name = string.Empty };

        public IVDInformation Information
        {
            get { return information; }
        }

        public VariableDescriptions VariableDescriptions
        {
            get { return variableDescriptions; }
        }

        public IVDDatabaseFiles DatabaseFiles
        {
            get { return databaseFiles; }
        }

        public void Open(string fileName)
        {
            DatabaseFile.Read(fileName, variableDescriptions);
            information.Name = System.IO.Path.GetFileNameWithoutExtension(fileName);
            databaseFiles.Clear();
            databaseFiles.Add(fileName);
        }

        public void Save(string fileName)
        {
            DatabaseFile.Write(fileName, variableDescriptions);
            if (!databaseFiles.Contains(fileName))
            {
                databaseFiles.Add(fileName);
            }
        }
    }

    public class DatabaseManagerClass : DatabaseManager
    {
        private static DatabaseClass current = new DatabaseClass();

        public Database CurrentDatabase
        {
            get { return current; }
        }

        /// <summary>Starts a new, empty current database (a new host process).</summary>
        public static void Reset()
        {
            current = new DatabaseClass();
        }
    }
}
