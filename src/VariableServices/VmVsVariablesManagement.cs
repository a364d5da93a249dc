/*
 * Provides variable descriptions, a variable browser and database saving, all backed by the
 * singletons ProjectExperimentHelper and VarDescHelper. A lazily created extended collection holds
 * every description, and per-platform views are filtered from it. Navigator queries build new
 * per-platform collections from the platform item's children. Save writes the database file under
 * the project-derived name and keeps the project's navigator database item pointing to it. It then
 * clears the modified flag of the active descriptions.
 */
using torneTec.Common.BasicVarDesc;
using torneTec.Common.VariableServicesInterfaces;
using torneTec.Common.VariableServicesInterfaces.VariableBrowser;
using torneTec.VariablesManagementLibrary.Helpers;
using System;
using System.Runtime.InteropServices;
using torneTec.ProjectExperimentInternalLib5;
using System.IO;
using torneTec.CmnDSErrorServicesInterfacesLib;
using System.Linq;
using torneTec.VariablesManagement;

namespace torneTec.VariablesManagementLibrary.VariableServices
{
    /// <summary>
    /// Implementation of IVsVariablesManagement based on the V-Model database.
    /// </summary>
    [ComVisible(true), ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IVsVariablesManagement))]
    public class VmVsVariablesManagement : torneTec.Common.VariableServices.VariablesManagement.VsVariablesManagement
    {
        #region private fields
        /// <summary>
        /// Created on first access to VariableDescriptions and reused afterwards, so every
        /// per-platform filter reads the same collection.
        /// </summary>
        private IVsVariableDescriptionsEx variableDescriptionsEx;
        #endregion


        #region Construction/Destruction

        /// <summary>
        /// Constructor.
        /// </summary>
        public VmVsVariablesManagement()
        {
            // Runs on every construction; the advise goes to the shared ProjectExperimentHelper
            // instance, not to this object.
            ProjectExperimentHelper.Instance.AdviseProjectManagerEvents();
        }

        #endregion

        #region torneTec.Common.VariableServices.VariablesManagement.VsVariablesManagement members

        /// <summary>
        /// Gets the IVsVariableDescriptions for a platform from the variable descriptions.
        /// </summary>
        /// <param name="platformName">The platform name of the platform.</param>
        /// <returns>IVsVariableDescriptions for a platform.</returns>
        public override IVsVariableDescriptions GetVariableDescriptionsForPlatform(string platformName)
        {
            // A new collection is returned on each call; it holds references to the descriptions,
            // not copies.
            VmVsVariableDescriptions vmVariableDescriptions = new VmVsVariableDescriptions();
            vmVariableDescriptions.PlatformName = platformName;

            // The property is used instead of the field so that the collection exists before it is
            // enumerated.
            VmVsVariableDescriptionsEx vmVariableDescriptionsEx = this.VariableDescriptions as VmVsVariableDescriptionsEx;
            foreach (VmVsVariableDescription vmVariableDescription in vmVariableDescriptionsEx)
            {
                // String equality is ordinal, so platform names that differ only in case do not
                // match.
                if (vmVariableDescription.PlatformName == platformName)
                {
                    vmVariableDescriptions.Add(vmVariableDescription);
                }
            }
            return vmVariableDescriptions;
        }

        /// <summary>
        /// Gets the variable browser.
        /// </summary>
        /// <value>The variable browser.</value>
        public override IVsVariableBrowser VariableBrowser
        {
            get
            {
                // Each access creates a separate browser instance; nothing is cached.
                return new VmVsVariableBrowser();
            }
        }

        //standard variable descriptions
        /// <summary>
        /// Gets the variable descriptions.
        /// </summary>
        /// <value>The variable descriptions.</value>
        public override IVsVariableDescriptionsEx VariableDescriptions
        {
            get
            {
                if(variableDescriptionsEx == null)
                {
                    // Created at most once per instance of this class.
                    variableDescriptionsEx = new VmVsVariableDescriptionsEx();
                }

                return variableDescriptionsEx;
            }
        }

        /// <summary>
        /// Creates a new VsVariableDescriptions instance.
        /// </summary>
        /// <param name="platformName">The name of the platform.</param>
        /// <returns>A new VsVariableDescriptions instance.</returns>
        protected override IVsVariableDescriptions CreateVariableDescriptions(string platformName)
        {
            VmVsVariableDescriptions vmVariableDescriptions = new VmVsVariableDescriptions();

            // If the platform has no navigator item, the method returns an empty collection that
            // still carries the platform name.
            IDSNavigatorItem6 niPlatform = ProjectExperimentHelper.Instance.GetNiPlatform(platformName);
            if (niPlatform != null)
            {
                IDSNavigatorItem6 niTemplateNavigatorItem = ProjectExperimentHelper.Instance.ProjectManager.NewItem() as IDSNavigatorItem6;
                // The template item only serves as a search pattern; with the item-type mask,
                // GetItems matches children by type alone.
                niTemplateNavigatorItem.Type = Convert.ToInt32(ItemType.VDSVDescriptions);

                IDSNavigatorItems niNavigatorItems = niPlatform.GetItems(niTemplateNavigatorItem, (Convert.ToInt32(FindItemMask.VDS_FIM_ITEMTYPE)), 0);
                foreach (IDSNavigatorItem niNavigatorItem in niNavigatorItems)
                {
                    // Each match is wrapped around the VariableDescription stored in the item's
                    // user data.
                    VmVsVariableDescription vmVariableDescription = new VmVsVariableDescription(null, niNavigatorItem.UserDataUnknown as VariableDescription);
                    vmVariableDescriptions.Add(vmVariableDescription);
                }
            }
            vmVariableDescriptions.PlatformName = platformName;
            return vmVariableDescriptions;
        }
        #endregion

        /// <summary>
        /// Saves the v-model database and updates the navigator
        /// </summary>
        public void Save()
        {
            IDSProject5 niProject = ProjectExperimentHelper.Instance.GetActiveProject() as IDSProject5;
            if (niProject != null)
            {
                string projectName = niProject.Name;
                string variableDescriptionsStoragePath = ProjectExperimentHelper.Instance.GetVariableDescriptionsStoragePath();

                // The file name comes from the project name minus its extension. For example, a
                // project Demo.cdp gives Demo.vdb in the storage folder.
                string variableDescriptionsFileName = Path.GetFileNameWithoutExtension(projectName);//projectName without extension

                string extension = ".vdb";
                string variableDescriptionsFile = variableDescriptionsStoragePath + "\\" + variableDescriptionsFileName + extension;
                // Check for a too long path (max. 250 characters legacy length)
                int pathLength = variableDescriptionsFile.Length;
                // Paths over 250 characters are shortened by trimming the file name. For a
                // 200-character folder and a 60-character name, the path is 200+1+60+4=265. The
                // reserve is 206, so the name is cut to 44 characters, giving a 249-character
                // path.
                if (pathLength > 250)
                {
                    // Check for a maximum possible filename length
                    int remainingPathLength = variableDescriptionsStoragePath.Length + 1 + extension.Length + 1;
                    // If the folder alone leaves no room for a name, nothing is trimmed and the
                    // second check below rejects the path.
                    if (remainingPathLength < 250)
                    {
                        int trimmedVariableDescriptionsFileNameLength = 250 - remainingPathLength;
                        variableDescriptionsFileName = variableDescriptionsFileName.Substring(0, trimmedVariableDescriptionsFileNameLength);
                        variableDescriptionsFile = variableDescriptionsStoragePath + "\\" + variableDescriptionsFileName + extension;
                    }
                }
                // Check again on a too long path (max. 250 characters legacy length)
                pathLength = variableDescriptionsFile.Length;
                // The length is checked again because trimming may not have happened. When the
                // path is still too long, an error box shows the length and the database is not
                // saved.
                if (pathLength > 250)
                {
                    // Display an error message about the too long variable description file path
                    ErrorServicesHelper e = new ErrorServicesHelper(Messages.IDS_E_SAVE_DATABASE_FILENAME_TOO_LONG,
                        DsUserErrorTypeConstant.DsUserError, DsUserInterfaceTypeConstant.DsUserMsgBox, pathLength);
                    e.ShowMessage();
                    return;
                }

                //Save V-Model file
                VarDescHelper.Instance.Database.Save(variableDescriptionsFile);

                // The navigator item is only created or updated when the database reports at least
                // one database file after saving.
                if (VarDescHelper.Instance.Database.DatabaseFiles.Count > 0)
                {
                    IDSNavigatorItem6 niNavigatorItemTemplate = ProjectExperimentHelper.Instance.ProjectManager.NewItem() as IDSNavigatorItem6;
                    niNavigatorItemTemplate.ComponentName = "VariablesManagement";
                    niNavigatorItemTemplate.Type = Convert.ToInt32(ItemType.VDSVDescriptionDB);

                    // Searches the variable-descriptions node for a database item matching both
                    // type and component name.
                    IDSNavigatorItems niNavigatorItems =
                      ProjectExperimentHelper.Instance.GetNiVariableDescriptions().GetItems(niNavigatorItemTemplate,
                            (Convert.ToInt32(FindItemMask.VDS_FIM_ITEMTYPE) | Convert.ToInt32(FindItemMask.VDS_FIM_COMPONENTNAME)), 0);

                    IDSNavigatorItem6 niNavigatorItem = null;
                    // With no existing item, a hidden item using the storage manager and template
                    // flags is created and added under the variable-descriptions node.
                    if (niNavigatorItems.Count == 0)
                    {
                        niNavigatorItem = ProjectExperimentHelper.Instance.ProjectManager.NewItem() as IDSNavigatorItem6;
                        niNavigatorItem.Name = variableDescriptionsFile;
                        niNavigatorItem.DisplayName = variableDescriptionsFile;
                        niNavigatorItem.StoragePath = ProjectExperimentHelper.Instance.GetVariableDescriptionsStoragePath();
                        niNavigatorItem.ComponentName = "VariablesManagement";
                        niNavigatorItem.Type = Convert.ToInt32(ItemType.VDSVDescriptionDB);
                        niNavigatorItem.Flags = Convert.ToInt32(ItemFlags.VDS_IF_INVISIBLE) | Convert.ToInt32(ItemFlags.VDS_IF_USESTORAGEMANAGER)
                                                                 | Convert.ToInt32(ItemFlags.VDS_IF_USETEMPLATE);
                        niNavigatorItem.DependencyOrderPosition = 0;

                        ProjectExperimentHelper.Instance.GetActiveProject().AddItem(niNavigatorItem, ProjectExperimentHelper.Instance.GetNiVariableDescriptions());
                    }
                    else
                    {
                        // When several items match, only the first is updated.
                        niNavigatorItem = niNavigatorItems.Item(0) as IDSNavigatorItem6;
                    }

                    if (niNavigatorItem != null)
                    {
                        // The old file path is built from the item's storage path and name before
                        // they are overwritten below.
                        string oldItemName = niNavigatorItem.StoragePath;
                        oldItemName += @"\";
                        oldItemName += niNavigatorItem.Name;

                        niNavigatorItem.Name = variableDescriptionsFile;
                        niNavigatorItem.DisplayName = variableDescriptionsFile;
                        niNavigatorItem.StoragePath = ProjectExperimentHelper.Instance.GetVariableDescriptionsStoragePath();
                        niNavigatorItem.DependencyOrderPosition = 0;

                        // The old file is deleted only when both old and new files exist and their
                        // paths differ case-insensitively, so saving to the same file never
                        // deletes it.
                        if (File.Exists(oldItemName) && File.Exists(variableDescriptionsFile))
                        {
                            if (String.Compare(variableDescriptionsFile, oldItemName, true) != 0)
                            {
                                File.Delete(oldItemName);
                            }
                        }
                    }
                }
                // After a successful save, active descriptions are marked unmodified; inactive
                // ones keep their flag.
                foreach (VariableDescription vmVariableDescription in VarDescHelper.Instance.VariableDescriptions)
                {
                    if (Convert.ToBoolean(vmVariableDescription.Active))
                    {
                        VarDescHelper.Instance.SetVariableDescriptionModified(vmVariableDescription, false);
                    }
                }


            }
        }

    }
}
