// Stand-in for the host program (ControlDesk): the file properties of a variable description that
// the host hands to VariableDescriptionProperties.Init (src declares IVariableDescriptionProperties).
using System.Globalization;
using torneTec.Common.BasicVarDesc;
using torneTec.VariablesManagementLibrary;

namespace torneTec.ControlDeskHost
{
    public class VariableDescriptionFileProperties : IVariableDescriptionProperties
    {
        /// <summary>Takes path, date, type and creator from the description's main file.</summary>
        public VariableDescriptionFileProperties(IVDVariableDescription variableDescription)
        {
            foreach (IVDRelatedFile file in variableDescription.RelatedFiles)
            {
                if (((VDRelatedFileFlags)(int)file.FileFlagsBitfieldSafe & VDRelatedFileFlags.VDRelatedFileFlagMainFile) != 0)
                {
                    VariableDescriptionFilePathName = file.FilePathName;
                    VariableDescriptionFileDate = file.FileDate.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                    VariableDescriptionFileType = file.FileType;
                    VariableDescriptionFileCreatedBy = (string)file.CreatedBySafe;
                }
            }
        }

        public string VariableDescriptionFilePathName { get; set; }
        public string VariableDescriptionFileDate { get; set; }
        public string VariableDescriptionFileType { get; set; }
        public string VariableDescriptionFileCreatedBy { get; set; }
    }
}
