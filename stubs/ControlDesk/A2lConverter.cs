// Stand-in for the host program (ControlDesk): the converter manager's import of variable
// description files (torneTec.Common.VDConverterManager). It reads a small subset of ASAM
// MCD-2 MC (A2L): PROJECT, MODULE, MEASUREMENT, CHARACTERISTIC (VALUE, ASCII, CURVE, MAP, VAL_BLK)
// and AXIS_PTS.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using torneTec.Common.BasicVarDesc;
using torneTec.Common.Serialization;
using torneTec.Common.Types.Serialization;

namespace torneTec.Common.VDConverterManager
{
    public class VDConverterManagerClass : IVDConverterManager
    {
        private static readonly A2lConverter converter = new A2lConverter();

        public object ConverterInformations
        {
            get { return new ConverterInformations { converter }; }
        }

        public IVDImportExportOptions GetConverterOptions(string fileName, CMParserTypeConstants type, string options)
        {
            return converter;
        }

        public IEnumerable Import(VariableDescriptions variableDescriptions, string fileName, IVDImportExportOptions options)
        {
            VariableDescription imported = ((A2lConverter)options).Read(fileName);
            variableDescriptions.Add(imported);
            return new VariableDescriptionsClass { imported };
        }
    }

    public class ConverterInformations : List<IVDConverterInformation>, IVDConverterInformations
    {
    }

    /// <summary>
    /// The A2L converter: its information, its options and its reader.
    /// </summary>
    public class A2lConverter : IVDConverterInformation, IVDImportExportOptions, IVDImportExportOptionsInternal
    {
        public string Name
        {
            get { return "ASAM MCD-2 MC"; }
        }

        public string FileExtension
        {
            get { return "a2l"; }
        }

        public CMParserTypeConstants Type
        {
            get { return CMParserTypeConstants.CMPT_VD_DATABASE_UPDATE; }
        }

        /// <summary>Whether READ_ONLY objects stay read-only.</summary>
        public bool KeepReadOnly { get; set; } = true;

        public void SerializeOptions(IDSSerialize stream)
        {
            ((SectionTreeStorage)stream)["A2L::KeepReadOnly"] = KeepReadOnly;
        }

        public void DeserializeOptions(IDSSerialize stream)
        {
            object value = ((SectionTreeStorage)stream).FindValue("A2L::KeepReadOnly");
            KeepReadOnly = value == null || Convert.ToBoolean(value);
        }

        public VariableDescription Read(string fileName)
        {
            List<string> tokens;
            try
            {
                tokens = Tokenize(File.ReadAllText(fileName));
            }
            catch (Exception e)
            {
                throw new COMException("Cannot read " + fileName + ": " + e.Message);
            }
            List<Block> modules = Parse(tokens).Where(b => b.Kind == "PROJECT").SelectMany(b => b.Children).Where(b => b.Kind == "MODULE").ToList();
            if (modules.Count == 0)
            {
                throw new COMException("No PROJECT with a MODULE in " + fileName);
            }
            string name = Path.GetFileNameWithoutExtension(fileName);
            if (modules.Count == 1)
            {
                VariableDescriptionClass main = ReadModule(name, VDVariableDescriptionTypeConstants.VDVariableDescriptionTypeMain, modules[0]);
                main.RelatedFiles.Add(new RelatedFileClass
                {
                    FilePathName = Path.GetFullPath(fileName),
                    FileType = "A2L",
                    FileFlagsBitfieldSafe = (int)VDRelatedFileFlags.VDRelatedFileFlagMainFile,
                    FileDate = File.GetLastWriteTimeUtc(fileName),
                    CreatedBySafe = "ASAP2",
                });
                return main;
            }
            VariableDescriptionClass group = new VariableDescriptionClass(name, VDVariableDescriptionTypeConstants.VDVariableDescriptionTypeGroup);
            foreach (Block module in modules)
            {
                ((VariableDescriptionsClass)group.VariableDescriptions).Add(ReadModule(module.Words[0], VDVariableDescriptionTypeConstants.VDVariableDescriptionTypeSub, module));
            }
            return group;
        }

        private VariableDescriptionClass ReadModule(string name, VDVariableDescriptionTypeConstants type, Block module)
        {
            VariableDescriptionClass description = new VariableDescriptionClass(name, type);
            Dictionary<string, Block> axisPoints = module.Children.Where(b => b.Kind == "AXIS_PTS").ToDictionary(b => b.Words[0]);
            foreach (Block block in module.Children)
            {
                VDVariableClass variable = ReadVariable(block, axisPoints);
                if (variable != null)
                {
                    description.AddVariable(variable);
                }
            }
            return description;
        }

        private VDVariableClass ReadVariable(Block block, Dictionary<string, Block> axisPoints)
        {
            string name = block.Words[0];
            VDAccessibilityConstants access = KeepReadOnly && block.Words.Contains("READ_ONLY") ? VDAccessibilityConstants.xaReadOnly : VDAccessibilityConstants.xaReadWrite;
            switch (block.Kind)
            {
                case "MEASUREMENT":
                    int[] matrix = Dimensions(block, "MATRIX_DIM");
                    if (!block.Words.Contains("READ_WRITE"))
                    {
                        access = VDAccessibilityConstants.xaReadOnly;
                    }
                    return matrix == null
                        ? new VDVariableClass(name, VDVariableTypeConstants.VAR_MEASUREMENT, access)
                        : new VDArrayClass(name, VDVariableTypeConstants.VAR_MEASUREMENT_MATRIX, access, matrix);
                case "AXIS_PTS":
                    return new VDSharedAxisClass(name, access, int.Parse(block.Words[7]));
                case "CHARACTERISTIC":
                    List<Block> axes = block.Children.Where(b => b.Kind == "AXIS_DESCR").ToList();
                    // The A2L standard also defines CUBOID, CUBE_4 and CUBE_5 characteristics.
                    // This stub reads none of them, so they fall through to null and are left out
                    // of the description.
                    switch (block.Words[2])
                    {
                        case "VALUE":
                            return new VDVariableClass(name, VDVariableTypeConstants.VAR_PARAMETER, access);
                        case "ASCII":
                            return new VDVariableClass(name, VDVariableTypeConstants.VAR_STRING, access);
                        case "VAL_BLK":
                            return new VDArrayClass(name, VDVariableTypeConstants.VAR_BLOCK, access, Dimensions(block, "MATRIX_DIM") ?? Dimensions(block, "NUMBER"));
                        case "CURVE":
                            return new VDCurveClass(name, access, ReadAxis(name, axes[0], VDVariableTypeConstants.VdAxisCurveX, access, axisPoints));
                        case "MAP":
                            return new VDMapClass(name, access, ReadAxis(name, axes[0], VDVariableTypeConstants.VdAxisCurveX, access, axisPoints),
                                ReadAxis(name, axes[1], VDVariableTypeConstants.VdAxisCurveY, access, axisPoints));
                    }
                    break;
            }
            return null;
        }

        private IVDAxis ReadAxis(string owner, Block axis, VDVariableTypeConstants type, VDAccessibilityConstants access, Dictionary<string, Block> axisPoints)
        {
            int points = int.Parse(axis.Words[3]);
            string axisName = owner + (type == VDVariableTypeConstants.VdAxisCurveX ? ".X" : ".Y");
            switch (axis.Words[0])
            {
                case "FIX_AXIS":
                    return new VDFixedAxisClass(axisName, access, points);
                case "COM_AXIS":
                    Block shared = axisPoints[axis.Words[axis.Words.IndexOf("AXIS_PTS_REF") + 1]];
                    return (IVDAxis)ReadVariable(shared, axisPoints);
                default:
                    return new VDStandardAxisClass(axisName, type, access, points);
            }
        }

        private static int[] Dimensions(Block block, string keyword)
        {
            int index = block.Words.IndexOf(keyword);
            if (index < 0)
            {
                return null;
            }
            return block.Words.Skip(index + 1).TakeWhile(w => Regex.IsMatch(w, "^[0-9]+$")).Select(int.Parse).ToArray();
        }

        private class Block
        {
            public string Kind;
            public List<string> Words = new List<string>();
            public List<Block> Children = new List<Block>();
        }

        /// <summary>
        /// An A2L /include is not followed here. At top level its tokens are skipped, and inside a
        /// block they become plain words, so the included file is never read.
        /// </summary>
        private static List<Block> Parse(List<string> tokens)
        {
            List<Block> blocks = new List<Block>();
            int index = 0;
            while (index < tokens.Count)
            {
                if (tokens[index] == "/begin")
                {
                    blocks.Add(ParseBlock(tokens, ref index));
                }
                else
                {
                    index++;
                }
            }
            return blocks;
        }

        /// <summary>Reads the block that starts at index (/begin KIND ... /end KIND) and moves past it.</summary>
        private static Block ParseBlock(List<string> tokens, ref int index)
        {
            Block block = new Block { Kind = tokens[index + 1] };
            index += 2;
            while (index < tokens.Count && tokens[index] != "/end")
            {
                if (tokens[index] == "/begin")
                {
                    block.Children.Add(ParseBlock(tokens, ref index));
                }
                else
                {
                    block.Words.Add(tokens[index++]);
                }
            }
            index += 2;
            return block;
        }

        private static List<string> Tokenize(string text)
        {
            text = Regex.Replace(text, @"/\*.*?\*/|//[^\n]*", " ", RegexOptions.Singleline);
            return Regex.Matches(text, "\"[^\"]*\"|\\S+").Cast<Match>().Select(m => m.Value.Trim('"')).ToList();
        }
    }
}
