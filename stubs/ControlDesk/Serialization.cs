// Stand-in for the host program (ControlDesk): the section tree of its settings streams
// (torneTec.Common.Serialization), in the stand-in's own text format.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using torneTec.Common.Types.Serialization;

namespace torneTec.Common.Serialization
{
    /// <summary>
    /// A named section with values and sub-sections.
    /// </summary>
    public class SectionTreeStorage : IDSSerialize
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();
        private readonly List<SectionTreeStorage> subSections = new List<SectionTreeStorage>();

        public SectionTreeStorage(string sectionName)
        {
            SectionName = sectionName;
        }

        public string SectionName { get; private set; }

        public string StreamName
        {
            get { return SectionName; }
        }

        public IEnumerable<SectionTreeStorage> SubSections
        {
            get { return subSections; }
        }

        public object this[string name]
        {
            get { return FindValue(name); }
            set { values[name] = value; }
        }

        public void OpenStream(StreamMode mode, string name)
        {
        }

        public SectionTreeStorage AddSubSection(SectionTreeStorage section)
        {
            subSections.Add(section);
            return section;
        }

        public SectionTreeStorage FindSection(string name)
        {
            return subSections.FirstOrDefault(s => s.SectionName == name);
        }

        public object FindValue(string name)
        {
            object value;
            values.TryGetValue(name, out value);
            return value;
        }

        /// <summary>Writes this section into the stream.</summary>
        public void Serialize(IDSSerialize stream)
        {
            SettingsStream settings = (SettingsStream)stream;
            settings.Lines.Clear();
            Write(settings.Lines, 0);
            settings.Flush();
        }

        /// <summary>Reads the section of this name from the stream.</summary>
        public void Deserialize(IDSSerialize stream)
        {
            SettingsStream settings = (SettingsStream)stream;
            int index = 0;
            List<string> lines = settings.Lines;
            while (index < lines.Count && lines[index] != "[" + SectionName)
            {
                index++;
            }
            if (index < lines.Count)
            {
                index++;
                Read(lines, ref index, 1);
            }
        }

        private void Write(List<string> lines, int depth)
        {
            string indent = new string(' ', depth);
            lines.Add(indent + "[" + SectionName);
            foreach (KeyValuePair<string, object> value in values)
            {
                object written = value.Value is Enum ? Convert.ToInt64(value.Value) : value.Value;
                lines.Add(indent + " " + value.Key + "=" + Convert.ToString(written, System.Globalization.CultureInfo.InvariantCulture));
            }
            foreach (SectionTreeStorage section in subSections)
            {
                section.Write(lines, depth + 1);
            }
        }

        private void Read(List<string> lines, ref int index, int depth)
        {
            string indent = new string(' ', depth);
            while (index < lines.Count && lines[index].StartsWith(indent) && !lines[index].StartsWith(indent + " "))
            {
                string line = lines[index].Substring(depth);
                index++;
                if (line.StartsWith("["))
                {
                    SectionTreeStorage section = AddSubSection(new SectionTreeStorage(line.Substring(1)));
                    section.Read(lines, ref index, depth + 1);
                }
                else
                {
                    int separator = line.IndexOf('=');
                    values[line.Substring(0, separator)] = line.Substring(separator + 1);
                }
            }
        }
    }

    /// <summary>
    /// A settings stream backed by a file.
    /// </summary>
    public class SettingsStream : IDSSerialize
    {
        public SettingsStream(string fileName)
        {
            StreamName = fileName;
            Lines = File.Exists(fileName) ? File.ReadAllLines(fileName).ToList() : new List<string>();
        }

        public string StreamName { get; private set; }

        public List<string> Lines { get; private set; }

        public void OpenStream(StreamMode mode, string name)
        {
        }

        public void Flush()
        {
            File.WriteAllLines(StreamName, Lines);
        }
    }
}
