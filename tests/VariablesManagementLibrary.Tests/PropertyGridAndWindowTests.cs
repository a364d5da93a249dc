using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using torneTec.Common.BasicVarDesc;
using torneTec.Common.Serialization;
using torneTec.Common.VDDatabaseEditor;
using torneTec.ControlDeskHost;
using torneTec.ProjectExperimentInternalLib5;
using torneTec.VariablesManagementLibrary.Helpers;
using torneTec.VariablesManagementLibrary.VariableServices;
using Xunit;

namespace torneTec.VariablesManagementLibrary.Tests
{
    public class PropertyGridAndWindowTests
    {
        private static VmVsVariableDescription Import(HostProgram host)
        {
            return (VmVsVariableDescription)host.VariablesManagement.VariableDescriptions.Import(HostProcess.DataFile("engine.a2l")).Item(0);
        }

        [Fact]
        public void ThePropertyGridShowsTheDescriptionsFilePropertiesAndVisibleMetaInformation()
        {
            HostProgram host = HostProcess.Start(HostProcess.NewFolder());
            VmVsVariableDescription description = Import(host);
            InformationClass information = (InformationClass)description.VariableDescription.Information;
            information.MetaInformationList.Add(new MetaInformationClass(1001, "author", "Ada", VDMetaInformationVisibilityConstants.Visible));
            information.MetaInformationList.Add(new MetaInformationClass(1003, "internal", "x", VDMetaInformationVisibilityConstants.Hidden));
            VariableDescriptionFileProperties file = new VariableDescriptionFileProperties(description.VariableDescription);
            VariableDescriptionProperties properties = new VariableDescriptionProperties();

            // Init takes the file properties and SetVariableDescription the description; with the
            // description's flags as imported the grid is read-only.
            properties.Init(file);
            properties.SetVariableDescription(description.NIVariableDescription);
            Assert.True(properties.IsReadOnly);
            // Adding 16 to Flags and binding again turns IsReadOnly from true to false.
            description.NIVariableDescription.Flags |= 16;
            properties.Init(file);
            properties.SetVariableDescription(description.NIVariableDescription);

            Assert.False(properties.IsReadOnly);
            Assert.Equal(HostProcess.DataFile("engine.a2l"), properties.VariableDescriptionFilePathName);
            // The grid shows the file's invariant-format date with " (UTC)" appended.
            Assert.Equal(file.VariableDescriptionFileDate + " (UTC)", properties.VariableDescriptionFileDate);
            Assert.Equal("A2L", properties.VariableDescriptionFileType);
            Assert.Equal("ASAP2", properties.VariableDescriptionFileCreatedBy);
            properties.EpromIdentifier = "EPK 1.0";
            properties.EpromIdentifierAddress = "0x8000";
            Assert.Equal(new[] { "EPK 1.0", "0x8000" }, new[] { properties.EpromIdentifier, properties.EpromIdentifierAddress });

            PropertyDescriptorCollection descriptors = properties.GetProperties();
            PropertyDescriptor author = descriptors["Author"];
            // The visible entry is found under "Author" while the hidden "internal" entry gets no
            // descriptor.
            Assert.Null(descriptors["internal"]);
            Assert.Equal("Meta Information", author.Category);
            Assert.Equal("Ada", author.GetValue(properties));
            Assert.False(author.IsReadOnly);
            // Setting through the descriptor writes into the MetaInformationList entry itself.
            author.SetValue(properties, "Grace");
            Assert.Equal("Grace", information.MetaInformationList[0].Value);
            // A descriptor built on a MetaInformationItem created with true reads the same value
            // but reports read-only.
            VariableDescriptionPropertyDescriptor byMember = new VariableDescriptionPropertyDescriptor(author, new MetaInformationItem(information.MetaInformationList[0], true));
            Assert.Equal("Grace", byMember.GetValue(properties));
            Assert.True(byMember.IsReadOnly);
            PropertyDescriptor fileType = descriptors["VariableDescriptionFileType"];
            Assert.Equal("General Properties", fileType.Category);
            Assert.Equal("File Type", fileType.DisplayName);

            List<string> changed = new List<string>();
            properties.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);
            properties.OnVariableDescriptionFilePathNameChanged();
            properties.OnVariableDescriptionFileDateChanged();
            properties.OnVariableDescriptionFileTypeChanged();
            properties.OnVariableDescriptionFileCreatedByChanged();
            // Each On...Changed call raises PropertyChanged once with its property's name, in call
            // order.
            Assert.Equal(new[] { "VariableDescriptionFilePathName", "VariableDescriptionFileDate", "VariableDescriptionFileType", "VariableDescriptionFileCreatedBy" }, changed);
        }

        [Fact]
        public void RasterUserDataReadsEachRasterTypesGroupSortedBySamplingPeriod()
        {
            SectionTreeStorage settings = new SectionTreeStorage("VariablesManagement");
            SectionTreeStorage rasters = settings.AddSubSection(new SectionTreeStorage("Raster"));
            SectionTreeStorage periodic = rasters.AddSubSection(new SectionTreeStorage("Periodic"));
            periodic["RasterType"] = 1;
            // 0.02 is added before 0.01 so the assertions show the group is sorted by
            // SamplingPeriod, not kept in insertion order.
            periodic.AddSubSection(new SectionTreeStorage("Rate_0.02"))["SamplingPeriod"] = 0.02;
            periodic.AddSubSection(new SectionTreeStorage("Rate_0.01"))["SamplingPeriod"] = 0.01;
            SectionTreeStorage triggered = rasters.AddSubSection(new SectionTreeStorage("Triggered"));
            triggered["RasterType"] = 2;
            triggered.AddSubSection(new SectionTreeStorage("Rate_0.5"))["SamplingPeriod"] = 0.5;
            string file = Path.Combine(HostProcess.NewFolder(), "user.settings");
            settings.Serialize(new SettingsStream(file));

            RasterUserData rasterUserData = new RasterUserData();
            rasterUserData.Deserialize(new SettingsStream(file));

            // Groups are keyed by RasterType; each maps sampling period to section name, so group
            // 1 reads 0.01 then 0.02.
            Assert.Equal(new[] { "Rate_0.01", "Rate_0.02" }, rasterUserData.ListRastersGroup[1].Values);
            Assert.Equal(new[] { 0.01, 0.02 }, rasterUserData.ListRastersGroup[1].Keys);
            Assert.Equal(new[] { "Rate_0.5" }, rasterUserData.ListRastersGroup[2].Values);
        }

        [Fact]
        public void TheDatabaseEditorWindowListsTheDatabaseInItsTabAndFollowsTheTabState()
        {
            HostProgram host = HostProcess.Start(HostProcess.NewFolder());
            Import(host);
            using (MainWindow main = new MainWindow())
            {
                main.Show();
                VMVDDatabaseEditorWindow window = new VMVDDatabaseEditorWindow();
                window.Configure(main);

                window.Show(true);
                // MainWindow starts with the Navigator tab at index 0, so the editor's tab is the
                // second one.
                ControlbarTab tab = (ControlbarTab)main.Tabs[1];
                DatabaseEditorControlHost editor = (DatabaseEditorControlHost)tab.Page.Controls[0];
                // The tree's root node is the imported description, with one child per each of its
                // 9 variables.
                Assert.Equal("engine", editor.Tree.Nodes[0].Text);
                Assert.Equal(9, editor.Tree.Nodes[0].Nodes.Count);
                main.SelectTab(tab);
                main.SelectTab(main.Tabs[0]);
                // Leaving the editor's tab hides the editor, and selecting it again shows it.
                Assert.False(editor.EditorShown);
                main.SelectTab(tab);
                Assert.True(editor.EditorShown);

                window.Show(false);
                // Hiding the window empties the tab page and disposes the editor.
                Assert.Empty(tab.Page.Controls.Cast<Control>());
                Assert.True(editor.IsDisposed);
                // Switching tabs after the window is hidden must raise nothing, or the test fails.
                main.SelectTab(main.Tabs[0]);
            }
        }

        [Fact]
        public void TheFileNameEditorFiltersToTheValuesExtensionAndKeepsTheValueWhenCancelled()
        {
            CustomFileNameEditor editor = new CustomFileNameEditor();
            // A Windows Forms timer ticks through the message loop that the modal dialog runs, so
            // it can cancel and close every open form every 200 ms.
            Timer closer = new Timer { Interval = 200 };
            List<string> dialogs = new List<string>();
            closer.Tick += (sender, e) =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
                {
                    dialogs.Add(form.GetType().Name);
                    form.DialogResult = DialogResult.Cancel;
                    form.Close();
                }
            };
            closer.Start();

            object result = editor.EditValue(null, null, "/data/engine.a2l");
            closer.Stop();

            // Cancelling keeps the value passed in, and the filter is built from that value's .a2l
            // extension.
            Assert.Equal("/data/engine.a2l", result);
            Assert.Equal("Variable Description Files (*.a2l)|*.a2l", editor.CustomFilter);
            // A recorded form shows that a dialog was really opened.
            Assert.NotEmpty(dialogs);
        }
    }
}
