// Stand-in for the host program (ControlDesk): its user data manager, options dialog request,
// help, selection-control options, filter manager, platform management and application object.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using torneTec.Common.Serialization;
using torneTec.Common.Types.Serialization;

namespace torneTec.Common.UserData
{
    /// <summary>
    /// Creates the registered user-data objects and reads their settings from a file a level.
    /// </summary>
    public class UserDataManager : IDSUserDataManager
    {
        private readonly string settingsFolder;

        public UserDataManager(string settingsFolder, string user)
        {
            this.settingsFolder = settingsFolder;
            User = user;
        }

        public string User { get; private set; }

        public string SettingsFile(int level)
        {
            return Path.Combine(settingsFolder, "UserSettings" + level + ".txt");
        }

        public IDSUserDataInternal RegisterUserData(int level, string clsid)
        {
            Guid id = new Guid(clsid);
            Type type = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a => a.GetTypes())
                .FirstOrDefault(t => t.IsClass && !t.IsAbstract && t.GUID == id && typeof(IDSUserDataInternal).IsAssignableFrom(t));
            if (type == null)
            {
                return null;
            }
            IDSUserDataInternal userData = (IDSUserDataInternal)Activator.CreateInstance(type);
            userData.Level = (UserSettingsLevel)level;
            userData.Deserialize(new SettingsStream(SettingsFile(level)));
            return userData;
        }
    }
}

namespace torneTec.Common.OptionsPages
{
    /// <summary>
    /// The host's options dialog: asks the components for their pages when it opens.
    /// </summary>
    public class OptionsDialog : IOptionsPageRequest
    {
        public event EventHandler<PageRequestedEventArgs> PageRequested;

        public PageRequestedEventArgs Open()
        {
            PageRequestedEventArgs pages = new PageRequestedEventArgs();
            if (PageRequested != null)
            {
                PageRequested(this, pages);
            }
            return pages;
        }
    }
}

namespace torneTec.Common.HelpAccess
{
    /// <summary>
    /// Logs the help topic it would show.
    /// </summary>
    public class HelpManager : IHelpManager
    {
        public List<int> Topics { get; } = new List<int>();

        public void DisplayHelp(string helpFile, int topicId, HelpCommands command, int data)
        {
            Topics.Add(topicId);
            Console.WriteLine("[Help] {0} topic {1}", command, topicId);
        }
    }
}

namespace torneTec.Common.xDeskControlsOptions
{
    /// <summary>
    /// The options of the variable selection control.
    /// </summary>
    public class DsVSCOptions : IDsVSCOptions
    {
        public bool DisplayAllVariablesInRoot { get; set; }
        public bool ShowDisplayIdentifier { get; set; }
        public DSxDeskBlockGroupSortOrder BlockGroupSortOrder { get; set; }

        public void Serialize(IDSSerialize stream)
        {
            SectionTreeStorage section = (SectionTreeStorage)stream;
            section["VariableSelectionControl::Options::DisplayAllVariablesInRoot"] = DisplayAllVariablesInRoot;
            section["VariableSelectionControl::Options::ShowDisplayIdentifier"] = ShowDisplayIdentifier;
            section["VariableSelectionControl::Options::BlockGroupSortOrder"] = (int)BlockGroupSortOrder;
        }

        public void Deserialize(IDSSerialize stream)
        {
            SectionTreeStorage section = (SectionTreeStorage)stream;
            DisplayAllVariablesInRoot = Convert.ToBoolean(section.FindValue("VariableSelectionControl::Options::DisplayAllVariablesInRoot"));
            ShowDisplayIdentifier = Convert.ToBoolean(section.FindValue("VariableSelectionControl::Options::ShowDisplayIdentifier"));
            BlockGroupSortOrder = (DSxDeskBlockGroupSortOrder)Convert.ToInt32(section.FindValue("VariableSelectionControl::Options::BlockGroupSortOrder"));
        }
    }
}

namespace torneTec.Common.VariableServicesInterfaces.FilterExpressions
{
    /// <summary>
    /// A filter expression of the variable browser; the host stores it with BinaryFormatter.
    /// </summary>
    [Serializable]
    public class FilterExpression : IVsFilterExpression
    {
        public FilterExpression(string name, string expression)
        {
            Name = name;
            Expression = expression;
        }

        public string Name { get; private set; }
        public string Expression { get; private set; }
    }

    public class VariableFilterExpression : IVsVariableFilterExpression
    {
        public IVsFilterExpression FilterExpression { get; set; }
    }

    /// <summary>
    /// The host's filter manager with its "Combined Filter".
    /// </summary>
    public class FilterManager : IVsFilterManager
    {
        private readonly List<VariableFilterExpression> filterExpressions = new List<VariableFilterExpression>
        {
            new VariableFilterExpression { FilterExpression = new FilterExpression("Combined Filter", string.Empty) },
        };

        public IEnumerable FilterExpressions
        {
            get { return filterExpressions; }
        }
    }
}

namespace torneTec.InterfaceDefinitions.PlatformManagement
{
    using torneTec.InterfaceDefinitions.PlatformManagement.PlatformInterfaces;

    /// <summary>
    /// The experiment's platforms and the registered platform types that load real-time applications.
    /// </summary>
    public class PlatformManagementAccess : IExperimentPlatformAccess, IPlatformManagementAccess, IRegisteredPlatforms
    {
        private readonly Dictionary<string, PlatformObject> platforms = new Dictionary<string, PlatformObject>();

        public void AddPlatform(string platformName, string poName)
        {
            platforms[platformName] = new PlatformObject { PoName = poName };
        }

        public IPlatformObject GetPlatform(string platformName)
        {
            PlatformObject platform;
            platforms.TryGetValue(platformName, out platform);
            return platform;
        }

        public IRegisteredPlatforms RegisteredPlatforms
        {
            get { return this; }
        }

        public object this[string poName]
        {
            get { return platforms.Values.Any(p => p.PoName == poName) ? new RTApplicationSupportingPlatform() : null; }
        }

        private class PlatformObject : IPlatformObject
        {
            public string PoName { get; set; }
        }

        private class RTApplicationSupportingPlatform : IRTApplicationSupportingPlatform
        {
            public IRealTimeApplication LoadRTApplication(string fileName, LoadOption options)
            {
                return File.Exists(fileName) ? new RealTimeApplication(fileName) : null;
            }
        }

        private class RealTimeApplication : IRealTimeApplication
        {
            public RealTimeApplication(string fileName)
            {
                FullPath = Path.GetFullPath(fileName);
                Name = Path.GetFileNameWithoutExtension(fileName);
                BuildDateTime = File.GetLastWriteTimeUtc(fileName);
            }

            public string FullPath { get; private set; }
            public string Name { get; private set; }
            public DateTime BuildDateTime { get; private set; }
        }
    }
}

namespace torneTec.XDeskFrameLib2
{
    /// <summary>
    /// The application object of the main window.
    /// </summary>
    public class MainApplication : IXFApplication, _Application3, _Components
    {
        public _Components Components
        {
            get { return this; }
        }
    }
}
