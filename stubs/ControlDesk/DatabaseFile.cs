// Stand-in for the host program (ControlDesk): the V-Model database file, in the stand-in's
// own tab-separated text format (descriptions, files, device info, meta information, variables).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace torneTec.Common.BasicVarDesc
{
    internal static class DatabaseFile
    {
        private const string Header = "VDB\t1";

        public static void Write(string fileName, IEnumerable<VariableDescription> descriptions)
        {
            List<string> lines = new List<string> { Header };
            foreach (VariableDescription description in descriptions)
            {
                WriteDescription(lines, description, 0);
            }
            File.WriteAllLines(fileName, lines);
        }

        private static void WriteDescription(List<string> lines, IVDVariableDescription description, int depth)
        {
            IVDInformation info = description.Information;
            lines.Add(Join("DESC", depth, (int)info.Type, description.Active, info.OptionsBitfieldSafe, info.EPROMIdentifier, info.EPROMIdentifierAddress, info.Name));
            foreach (IVDRelatedFile file in description.RelatedFiles)
            {
                lines.Add(Join("FILE", Convert.ToInt32(file.FileFlagsBitfieldSafe), file.FileType,
                    file.FileDateSafe == null ? "-" : file.FileDate.Ticks.ToString(), file.CreatedBySafe, file.FilePathName));
            }
            foreach (object data in ((IVDUserData)description).DataObjects)
            {
                IVDDeviceInfo deviceInfo = data as IVDDeviceInfo;
                if (deviceInfo != null)
                {
                    lines.Add(Join("DEVICE", deviceInfo.Name));
                }
            }
            foreach (MetaInformation meta in info.MetaInformations)
            {
                lines.Add(Join("META", meta.ID, (int)meta.Visibility, meta.Name, meta.Value));
            }
            foreach (IVDVariable variable in description.Variables)
            {
                lines.Add("VAR\t" + VariableToken(variable));
            }
            IVDVariableDescriptionGroup group = description as IVDVariableDescriptionGroup;
            if (group != null)
            {
                foreach (IVDVariableDescription sub in group.VariableDescriptions)
                {
                    WriteDescription(lines, sub, depth + 1);
                }
            }
        }

        private static string VariableToken(IVDVariable variable)
        {
            string head = string.Join("|", variable.GetType().Name, (int)variable.Type, (int)variable.Accessibility, variable.UniqueName);
            IVDCurve curve = variable as IVDCurve;
            IVDMap map = variable as IVDMap;
            IVDAxis axis = variable as IVDAxis;
            IVDMeasurementArray array = variable as IVDMeasurementArray;
            if (curve != null)
            {
                return head + "\t" + VariableToken(curve.XAxis);
            }
            if (map != null)
            {
                return head + "\t" + VariableToken(map.XAxis) + "\t" + VariableToken(map.YAxis);
            }
            if (axis != null)
            {
                return head + "\t" + axis.MaximumNumberOfAxisPoints;
            }
            if (array != null)
            {
                return head + "\t" + string.Join(",", Enumerable.Range(0, array.Dimensions.Count).Select(i => array.Dimensions.Item(i)));
            }
            return head;
        }

        private static VDVariableClass ParseVariable(string[] fields, int start)
        {
            string[] head = fields[start].Split('|');
            VDVariableTypeConstants type = (VDVariableTypeConstants)int.Parse(head[1]);
            VDAccessibilityConstants access = (VDAccessibilityConstants)int.Parse(head[2]);
            string name = head[3];
            switch (head[0])
            {
                case "VDCurveClass":
                    return new VDCurveClass(name, access, (IVDAxis)ParseVariable(fields, start + 1));
                case "VDMapClass":
                    return new VDMapClass(name, access, (IVDAxis)ParseVariable(fields, start + 1), (IVDAxis)ParseVariable(fields, start + 3));
                case "VDFixedAxisClass":
                    return new VDFixedAxisClass(name, access, int.Parse(fields[start + 1]));
                case "VDSharedAxisClass":
                    return new VDSharedAxisClass(name, access, int.Parse(fields[start + 1]));
                case "VDStandardAxisClass":
                    return new VDStandardAxisClass(name, type, access, int.Parse(fields[start + 1]));
                case "VDArrayClass":
                    return new VDArrayClass(name, type, access, fields[start + 1].Split(',').Select(int.Parse).ToArray());
                default:
                    return new VDVariableClass(name, type, access);
            }
        }

        public static void Read(string fileName, VariableDescriptionsClass descriptions)
        {
            string[] lines;
            try
            {
                lines = File.ReadAllLines(fileName);
            }
            catch (Exception e)
            {
                throw new COMException(e.Message);
            }
            if (lines.Length == 0 || lines[0] != Header)
            {
                throw new COMException("Not a variable description database: " + fileName);
            }
            descriptions.Clear();
            VariableDescriptionClass current = null;
            VariableDescriptionClass group = null;
            foreach (string line in lines.Skip(1))
            {
                string[] f = line.Split('\t');
                switch (f[0])
                {
                    case "DESC":
                        current = new VariableDescriptionClass(f[7], (VDVariableDescriptionTypeConstants)int.Parse(f[2]));
                        current.Active = int.Parse(f[3]);
                        current.Info.OptionsBitfieldSafe = int.Parse(f[4]);
                        current.Info.EPROMIdentifier = f[5];
                        current.Info.EPROMIdentifierAddress = f[6];
                        if (f[1] == "0")
                        {
                            descriptions.Add(current);
                            group = current;
                        }
                        else
                        {
                            ((VariableDescriptionsClass)group.VariableDescriptions).Add(current);
                        }
                        break;
                    case "FILE":
                        RelatedFileClass file = new RelatedFileClass { FileFlagsBitfieldSafe = int.Parse(f[1]), FileType = f[2], CreatedBySafe = f[4], FilePathName = f[5] };
                        if (f[3] != "-")
                        {
                            file.FileDate = new DateTime(long.Parse(f[3]), DateTimeKind.Utc);
                        }
                        current.RelatedFiles.Add(file);
                        break;
                    case "DEVICE":
                        current.DataObjects.Add(new DeviceInfoClass(f[1]));
                        break;
                    case "META":
                        current.Info.MetaInformationList.Add(new MetaInformationClass(int.Parse(f[1]), f[3], f[4], (VDMetaInformationVisibilityConstants)int.Parse(f[2])));
                        break;
                    case "VAR":
                        current.AddVariable(ParseVariable(f, 1));
                        break;
                }
            }
        }

        private static string Join(params object[] fields)
        {
            return string.Join("\t", fields.Select(f => Convert.ToString(f)));
        }
    }
}
