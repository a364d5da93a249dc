// Stand-in for the host program (ControlDesk): the converter manager
// (torneTec.Common.VDConverterManager) that imports variable description files.
using System.Collections;
using torneTec.Common.BasicVarDesc;
using torneTec.Common.Types.Serialization;

namespace torneTec.Common.VDConverterManager
{
    public enum CMParserTypeConstants
    {
        cmGenericDefinition = 0,
        CMPT_VD_DATABASE_UPDATE = 1,
    }

    public interface IVDImportExportOptions
    {
    }

    public interface IVDImportExportOptionsInternal
    {
        void SerializeOptions(IDSSerialize stream);
        void DeserializeOptions(IDSSerialize stream);
    }

    public interface IVDConverterInformation
    {
        string Name { get; }
        string FileExtension { get; }
        CMParserTypeConstants Type { get; }
    }

    public interface IVDConverterInformations : IEnumerable
    {
        int Count { get; }
    }

    public interface IVDConverterManager
    {
        object ConverterInformations { get; }
        IVDImportExportOptions GetConverterOptions(string fileName, CMParserTypeConstants type, string options);
        IEnumerable Import(VariableDescriptions variableDescriptions, string fileName, IVDImportExportOptions options);
    }
}
