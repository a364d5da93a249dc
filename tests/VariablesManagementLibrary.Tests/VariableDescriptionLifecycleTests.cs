/*
 * Each test starts a host on a fresh folder through HostProcess, imports data files, and drives
 * the variables management through direct calls or fired project and experiment updates. The tests
 * then check navigator items, files on disk, recorded notifications and the IDs of shown messages.
 * Reload scenarios start a second host on the same folder, restore the database item, and fire a
 * Load update.
 */
using System.IO;
using System.Linq;
using torneTec.CmnDSErrorServicesLib;
using torneTec.Common.BasicVarDesc;
using torneTec.ControlDeskHost;
using torneTec.GlobalStateManagerInternalLib5;
using torneTec.ProjectExperimentInternalLib5;
using torneTec.VariablesManagementLibrary.Automation;
using torneTec.VariablesManagementLibrary.VariableServices;
using Xunit;

namespace torneTec.VariablesManagementLibrary.Tests
{
    public class VariableDescriptionLifecycleTests
    {
        /// <summary>
        /// Imports a file from the test data folder and casts the first entry of the returned
        /// collection to VmVsVariableDescription, which exposes the navigator item and platform
        /// members the tests inspect.
        /// </summary>
        private static VmVsVariableDescription Import(HostProgram host, string file)
        {
            return (VmVsVariableDescription)host.VariablesManagement.VariableDescriptions.Import(HostProcess.DataFile(file)).Item(0);
        }

        /// <summary>
        /// The expected database location is Demo.vdb inside the VariablesManagement subfolder of
        /// the project folder.
        /// </summary>
        private static string DatabaseFile(HostProgram host)
        {
            return Path.Combine(host.Project.Folder, "VariablesManagement", "Demo.vdb");
        }

        [Fact]
        public void TheVariablesManagementListensToTheProjectManagerOnceItStarts()
        {
            HostProgram host = HostProcess.Start(HostProcess.NewFolder());
            Import(host, "engine.a2l");

            // Only after this AddItem project update does the database file exist, which shows
            // that the component reacts to project events once the host has started.
            host.FireProject(UpdateReason.AddItem);

            Assert.True(File.Exists(DatabaseFile(host)));
        }

        [Fact]
        public void ImportingAOneModuleFileAddsTheDescriptionItsItemAndACopyInTheProject()
        {
            HostProgram host = HostProcess.Start(HostProcess.NewFolder());

            VmVsVariableDescription description = Import(host, "engine.a2l");

            Assert.Equal("engine", description.VariableDescription.Information.Name);
            NavigatorItem item = (NavigatorItem)description.NIVariableDescription;
            Assert.Same(host.VariablesManagementFolder, item.Parent);
            Assert.Equal("engine", item.DisplayName);
            Assert.Equal(1, item.Icon);
            // The item carries the underlying description itself as its user data, not the VmVs
            // wrapper.
            Assert.Same(description.VariableDescription, item.UserDataUnknown);
            Assert.True(File.Exists(Path.Combine(item.StoragePath, item.Name)));
            // Message 70 is expected after this import, while the moved-file load test below
            // expects it to be absent.
            Assert.Contains(HostProcess.DataFile("engine.a2l"), item.InfoText);
            Assert.Contains(UserErrorMessageFactoryClass.ShownMessages, m => m.MessageID == 70);
            Assert.Same(description, host.VariablesManagement.VariableDescriptions.Item(0));
        }

        [Fact]
        public void ImportingATwoModuleFileMakesAGroupThatNotifiesItsSubDescriptions()
        {
            HostProgram host = HostProcess.Start(HostProcess.NewFolder());

            VmVsVariableDescription group = Import(host, "powertrain.a2l");

            Assert.Equal(VDVariableDescriptionTypeConstants.VDVariableDescriptionTypeGroup, group.VariableDescription.Information.Type);
            NavigatorItem item = (NavigatorItem)group.NIVariableDescription;
            Assert.Equal(new[] { "Engine", "Gearbox" }, item.Children.Select(c => c.DisplayName));
            // Each recorded notification is an object array holding the event kind at index 0 and
            // the sub-description at index 2. The filter keeps the new-sub-description events, and
            // the test expects one for each module, in file order.
            object[] subNotifications = host.GlobalStateManager.Notifications
                .Where(n => (int)((object[])n)[0] == (int)GSMExternEventKindConstants.GSMFireExtern_NewSubVariableDescription).ToArray();
            Assert.Equal(new[] { "Engine", "Gearbox" }, subNotifications.Select(n => ((IVDVariableDescription)((object[])n)[2]).Information.Name));
        }

        [Fact]
        public void AssigningAPlatformLinksTheDescriptionBelowThePlatformAndUnassignForgetsIt()
        {
            HostProgram host = HostProcess.Start(HostProcess.NewFolder(), "ECU1");
            VmVsVariableDescription description = Import(host, "engine.a2l");

            description.AssignPlatform("ECU1");

            NavigatorItem link = host.Platforms["ECU1"].Children.Single();
            Assert.Same(description.NIVariableDescription, link.LinkedItem);
            // The link target combines a fixed prefix with the description name, for example
            // "VariableDescription::engine".
            Assert.Equal("VariableDescription::engine", link.Targets);
            Assert.Equal("ECU1", description.PlatformName);
            description.Unassign();
            Assert.Null(description.PlatformName);
        }

        [Fact]
        public void SavingWritesTheDatabaseAndItsItemWhichTheNextSaveReuses()
        {
            HostProgram host = HostProcess.Start(HostProcess.NewFolder());
            Import(host, "engine.a2l");

            // The second save must not add a second item, so the check below expects exactly one
            // database item, named Demo.vdb.
            host.VariablesManagement.Save();
            host.VariablesManagement.Save();

            NavigatorItem[] databaseItems = host.VariablesManagementFolder.Children.Where(c => c.Type == NavigatorItemTypes.Iis).ToArray();
            Assert.Single(databaseItems);
            Assert.Equal("Demo.vdb", databaseItems[0].Name);
            Assert.True(File.Exists(DatabaseFile(host)));
        }

        [Fact]
        public void SavingAProjectWhoseOnlyDescriptionIsAnUnmodifiedGroupWritesTheDatabase()
        {
            HostProgram host = HostProcess.Start(HostProcess.NewFolder());
            Import(host, "powertrain.a2l");

            // A group that was only imported and never modified must still cause the Save update
            // to write the database.
            host.FireProject(UpdateReason.Save);

            Assert.True(File.Exists(DatabaseFile(host)));
        }

        [Fact]
        public void LoadingAProjectOpensItsSavedDatabaseAndLoadsItsDescriptions()
        {
            string folder = HostProcess.NewFolder();
            HostProgram first = HostProcess.Start(folder);
            Import(first, "engine.a2l");
            first.VariablesManagement.Save();

            // A new host on the same folder reopens what the first host saved. The database item
            // is restored before the Load update fires.
            HostProgram host = HostProcess.Start(folder);
            host.RestoreDatabaseItem();
            host.FireProject(UpdateReason.Load);

            VmVsVariableDescription loaded = (VmVsVariableDescription)host.VariablesManagement.VariableDescriptions.Item(0);
            Assert.Equal("engine", loaded.VariableDescription.Information.Name);
            // All 9 variables of engine.a2l are expected to be read back from the database.
            Assert.Equal(9, loaded.VariableDescription.Variables.Count);
            Assert.Same(host.VariablesManagementFolder, loaded.NIVariableDescription.Parent);
        }

        [Fact]
        public void LoadingADescriptionWhoseFileWasMovedAwayShowsMessage31AndNoCopiedMessage()
        {
            string folder = HostProcess.NewFolder();
            // The source file is copied to a separate folder and imported from there, so it can be
            // deleted after saving without touching the shared test data.
            string source = Path.Combine(HostProcess.NewFolder(), "engine.a2l");
            File.Copy(HostProcess.DataFile("engine.a2l"), source);
            HostProgram first = HostProcess.Start(folder);
            first.VariablesManagement.VariableDescriptions.Import(source);
            first.VariablesManagement.Save();
            File.Delete(source);

            HostProgram host = HostProcess.Start(folder);
            host.RestoreDatabaseItem();
            host.FireProject(UpdateReason.Load);

            Assert.Contains(UserErrorMessageFactoryClass.ShownMessages, m => m.MessageID == 31);
            Assert.DoesNotContain(UserErrorMessageFactoryClass.ShownMessages, m => m.MessageID == 70);
            // The description is still loaded even though its source file is gone.
            Assert.Equal(1, host.VariablesManagement.VariableDescriptions.Count);
        }

        [Fact]
        public void LoadingAProjectRelinksThePlatformItemsOfItsDescriptions()
        {
            HostProgram host = HostProcess.Start(HostProcess.NewFolder(), "ECU1");
            VmVsVariableDescription description = Import(host, "engine.a2l");
            description.AssignPlatform("ECU1");
            NavigatorItem link = host.Platforms["ECU1"].Children.Single();

            // The Load update fires on the same host without a save in between. The link must keep
            // its Assigned flag and end up with exactly one event sink, not one for each load.
            host.FireProject(UpdateReason.Load);

            Assert.Equal(Iisflags.Assigned, link.LinkedFlagsMask & Iisflags.Assigned);
            Assert.Single(link.Events.Sinks<IDSNavigatorItemEvents>());
        }

        [Fact]
        public void LoadingAProjectWhoseDatabaseCannotBeOpenedShowsMessage105AndLoadsNothing()
        {
            string folder = HostProcess.NewFolder();
            HostProgram host = HostProcess.Start(folder);
            host.RestoreDatabaseItem();
            // Overwriting the database with plain text makes it unopenable, so the load must show
            // message 105 and add no descriptions.
            File.WriteAllText(DatabaseFile(host), "not a database");

            host.FireProject(UpdateReason.Load);

            Assert.Contains(UserErrorMessageFactoryClass.ShownMessages, m => m.MessageID == 105);
            Assert.Equal(0, host.VariablesManagement.VariableDescriptions.Count);
        }

        [Fact]
        public void SavingTrimsATooLongDatabaseNameAndRefusesAPathThatCannotFit()
        {
            // A 150-character folder name together with a 120-character project name makes the
            // database path too long. The saved file's full path is expected to be trimmed to
            // exactly 249 characters.
            string folder = Path.Combine(HostProcess.NewFolder(), new string('p', 150));
            HostProgram host = HostProcess.Start(folder);
            string storage = host.Project.GetStoragePath("VariablesManagement", string.Empty, 0);
            host.Project.Name = new string('n', 120) + ".CDP";
            Import(host, "engine.a2l");

            host.VariablesManagement.Save();

            string written = Directory.GetFiles(storage, "*.vdb").Single();
            Assert.Equal(249, written.Length);

            // With 200 and 60 character directory levels, even a trimmed name cannot fit, so
            // saving must show message 103 and write no .vdb file. The host variable is reused for
            // this second project.
            string deep = Path.Combine(HostProcess.NewFolder(), new string('d', 200), new string('e', 60));
            host = HostProcess.Start(deep);
            Import(host, "engine.a2l");
            host.VariablesManagement.Save();

            Assert.Contains(UserErrorMessageFactoryClass.ShownMessages, m => m.MessageID == 103);
            Assert.Empty(Directory.GetFiles(host.Project.GetStoragePath("VariablesManagement", string.Empty, 0), "*.vdb"));
        }

        [Fact]
        public void ExperimentSaveAsExportsEachAssignedDescriptionNextToItsItem()
        {
            HostProgram host = HostProcess.Start(HostProcess.NewFolder(), "ECU1");
            VmVsVariableDescription description = Import(host, "engine.a2l");
            description.AssignPlatform("ECU1");

            // The SaveAs experiment update must write engine.vdb into the description item's
            // storage path and add an Iis child below that item. It must also leave the
            // description's Active value at 0.
            host.FireExperiment(UpdateReason.SaveAs);

            string export = Path.Combine(description.NIVariableDescription.StoragePath, "engine.vdb");
            Assert.True(File.Exists(export));
            Assert.Contains(((NavigatorItem)description.NIVariableDescription).Children, c => c.Type == NavigatorItemTypes.Iis);
            Assert.Equal(0, description.VariableDescription.Active);
        }

        [Fact]
        public void AnActivatedExperimentWithoutDescriptionsExpandsTheFolder()
        {
            HostProgram host = HostProcess.Start(HostProcess.NewFolder());

            // With no descriptions imported, the Activated experiment update still has to expand
            // the folder.
            host.FireExperiment(UpdateReason.Activated);

            Assert.Equal(TreeExpandOptions.TreeExpand, host.VariablesManagementFolder.Expanded);
        }

        [Fact]
        public void PlatformCollectionsHoldTheAssignedDescriptionsAndOfferTheirAutomationObject()
        {
            // The host gets two platforms. The next line marks the "Image" device as image based,
            // so that platform's collection is expected to offer the image-supporting automation
            // type.
            HostProgram host = HostProcess.Start(HostProcess.NewFolder(), "ECU1", "Image");
            ((torneTec.COORDINAOTRINTERFACESLib2.Device)host.Devices.QueryDeviceInterface("Image")).Properties["CapabilityImageBased"] = true;
            VmVsVariableDescription description = Import(host, "engine.a2l");
            description.AssignPlatform("ECU1");

            // The first call returns the stored wrapper itself. The second call builds a new
            // collection whose entries wrap the same underlying description, which is why that
            // check uses the VariableDescription property rather than the wrapper.
            var forPlatform = host.VariablesManagement.GetVariableDescriptionsForPlatform("ECU1");
            var created = host.VariablesManagement.GetPlatformVariableDescriptions("ECU1");

            Assert.Same(description, forPlatform.Item(0));
            Assert.Equal(1, created.Count);
            Assert.Same(description.VariableDescription, created.Item(0).VariableDescription);
            Assert.IsType<XaVariableDescriptions>(forPlatform.AutomationObject);
            Assert.IsType<XaImageSupportingVariableDescriptions>(host.VariablesManagement.GetPlatformVariableDescriptions("Image").AutomationObject);
        }
    }
}
