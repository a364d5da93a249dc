// Stand-in for the host program (ControlDesk): its start, as the tests and the example share it.
// It registers every stand-in service, creates a project in a folder with its VariablesManagement
// folder, an experiment and platform items, hands the icons and the variable services manager to
// the library, and fires the project manager's events the way the host does.
using System.Collections.Generic;
using System.IO;
using torneTec.Common.HelpAccess;
using torneTec.Common.LicenseSet;
using torneTec.Common.OptionsPages;
using torneTec.Common.Serialization;
using torneTec.Common.UserData;
using torneTec.Common.VariableServicesInterfaces.FilterExpressions;
using torneTec.Common.Types.Utilities;
using torneTec.Common.VariableServicesInterfaces;
using torneTec.COORDINAOTRINTERFACESLib2;
using torneTec.GlobalStateManagerInternalLib5;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.ProjectExperimentInternalLib5;
using torneTec.VariablesManagementLibrary.Helpers;
using torneTec.VariablesManagementLibrary.VariableServices;
using torneTec.VOCOORDINAOTRLib;
using torneTec.XDeskFrameLib2;

namespace torneTec.ControlDeskHost
{
    public class HostProgram
    {
        /// <summary>The icons the library looks up, with the host's image list indexes.</summary>
        public static readonly string[] Icons = { "VariableDescription", "VariableDescriptions", "File", "ApplicationImage" };

        public ProjectManager ProjectManager { get; private set; }
        public Project Project { get; private set; }
        public Experiment Experiment { get; private set; }
        public NavigatorItem VariablesManagementFolder { get; private set; }
        public Dictionary<string, NavigatorItem> Platforms { get; } = new Dictionary<string, NavigatorItem>();
        public DeviceCoordinator Devices { get; private set; }
        public GlobalStateManager GlobalStateManager { get; private set; }
        public PlatformManagementAccess PlatformManagement { get; private set; }
        public OptionsDialog OptionsDialog { get; private set; }
        public DotNetProvider DotNetProvider { get; private set; }
        public VmVsVariableServicesManager VariableServicesManager { get; private set; }

        /// <summary>
        /// Starts the host with a project named projectName (e.g. Demo.CDP) in projectFolder,
        /// one experiment and a platform for each name.
        /// </summary>
        public static HostProgram Start(string projectFolder, string projectName, params string[] platformNames)
        {
            HostProgram host = new HostProgram();
            host.ProjectManager = new ProjectManager();
            host.Devices = new DeviceCoordinator();
            host.GlobalStateManager = new GlobalStateManager();
            ServiceAccess.Register<IDSProjectManager>(host.ProjectManager);
            ServiceAccess.Register<_DeviceCoordinator>(host.Devices);
            ServiceAccess.Register<_ModifyHandler>(new ModifyHandler(host.Devices));
            ServiceAccess.Register<_VariableObjectCoordinator>(new VariableObjectCoordinator());
            ServiceAccess.Register<ILicenseSetFactory>(new LicenseSetFactory());
            ServiceAccess.Register<_GlobalStateManager>(host.GlobalStateManager);
            host.PlatformManagement = new PlatformManagementAccess();
            ServiceAccess.Register<IExperimentPlatformAccess>(host.PlatformManagement);
            ServiceAccess.Register<IPlatformManagementAccess>(host.PlatformManagement);
            host.OptionsDialog = new OptionsDialog();
            ServiceAccess.Register<IOptionsPageRequest>(host.OptionsDialog);
            ServiceAccess.Register<IDSUserDataManager>(new UserDataManager(Directory.CreateDirectory(Path.Combine(projectFolder, "UserSettings")).FullName, "default"));
            ServiceAccess.Register<IHelpManager>(new HelpManager());
            ServiceAccess.Register<IVsFilterManager>(new FilterManager());
            ServiceAccess.Register<IXFApplication>(new MainApplication());

            host.Project = new Project(host.ProjectManager, projectFolder, projectName);
            host.ProjectManager.ActiveProject = host.Project;
            host.VariablesManagementFolder = new NavigatorItem(host.ProjectManager)
            {
                Name = "VariablesManagement",
                DisplayName = "Variable Descriptions",
                ComponentName = "VariablesManagement",
            };
            host.Project.AddRootItem("VariablesManagement", host.VariablesManagementFolder, host.Project);
            host.Experiment = new Experiment(host.ProjectManager, host.Project, "Experiment");
            host.Project.AddItem(host.Experiment, host.Project);
            host.Project.ActiveExperiment = host.Experiment;
            foreach (string platformName in platformNames)
            {
                host.AddPlatform(platformName);
            }

            host.DotNetProvider = new DotNetProvider();
            for (int i = 0; i < Icons.Length; i++)
            {
                host.DotNetProvider.AddIconIndex(Icons[i], i + 1);
            }
            host.VariableServicesManager = new VmVsVariableServicesManager();
            ServiceAccess.Register<IVsVariableServicesManager>(host.VariableServicesManager);
            host.VariablesManagement = (VmVsVariablesManagement)host.VariableServicesManager.VariablesManagement;
            return host;
        }

        public VmVsVariablesManagement VariablesManagement { get; private set; }

        /// <summary>
        /// Adds a platform: its device and its Device::name root item in the experiment.
        /// </summary>
        public Device AddPlatform(string platformName)
        {
            NavigatorItem platform = new NavigatorItem(ProjectManager)
            {
                Name = platformName,
                DisplayName = platformName,
                ComponentName = "PlatformManagement",
                Scope = (int)DsGeneralScopeTypeConstant.dsGeneralScopeTypeExperiment,
            };
            Project.AddRootItem("Device::" + platformName, platform, Experiment);
            Platforms.Add(platformName, platform);
            PlatformManagement.AddPlatform(platformName, "PO_" + platformName);
            return Devices.AddDevice(platformName);
        }

        /// <summary>
        /// Adds the project's database item as the host restores it when it opens a project
        /// whose VariablesManagement storage holds a database.
        /// </summary>
        public void RestoreDatabaseItem()
        {
            string storage = Project.GetStoragePath("VariablesManagement", string.Empty, 0);
            string database = Path.Combine(storage, Path.GetFileNameWithoutExtension(Project.Name) + ".vdb");
            NavigatorItem item = new NavigatorItem(ProjectManager)
            {
                Name = Path.GetFileName(database),
                DisplayName = database,
                StoragePath = storage,
                ComponentName = "VariablesManagement",
                Type = NavigatorItemTypes.Iis,
                Flags = Iisflags.Database,
            };
            VariablesManagementFolder.AddChild(item);
        }

        /// <summary>
        /// Hands a legacy experiment file (.cdx settings stream) to the components that advised for it,
        /// as the host does when it creates an experiment from it.
        /// </summary>
        public void ImportLegacyExperiment(string cdxFile)
        {
            foreach (IDSLegacyFileImportEvents sink in ProjectManager.Sinks<IDSLegacyFileImportEvents>())
            {
                sink.ReadLegacyExperimentInformation(new SettingsStream(cdxFile));
            }
        }

        public void FireProject(UpdateReason reason)
        {
            ProjectManager.UpdateProject(reason);
        }

        public void FireExperiment(UpdateReason reason)
        {
            ProjectManager.UpdateExperiment(reason);
        }
    }
}
