/*
 * Wraps an internal variable description and ties it to items in the project navigator tree. The
 * constructor either binds to an existing matching navigator item, or copies the description's
 * related files into a project storage folder and creates navigator items for them. Activate and
 * Deactivate set or clear the active flag on the main item and its link items, update the variable
 * selection control and send global notifications. AssignPlatform creates a link item under a
 * platform item. The instance state is VariableDescription, NIVariableDescription and
 * PlatformName. NIVariableDescription must be set before Activate, IsActive or Deactivate run, and
 * Activate uses the PlatformName that AssignPlatform stores.
 */
using System;
using System.Linq;
using torneTec.Common.VariableServices.VariablesManagement;
using torneTec.Common.BasicVarDesc;
using torneTec.Common.VariableServicesInterfaces;
using torneTec.ProjectExperimentInternalLib5;
using torneTec.VariablesManagementLibrary.Helpers;
using System.Runtime.InteropServices;
using torneTec.VariablesManagementLibrary.Automation;
using System.IO;
using torneTec.CmnDSErrorServicesInterfacesLib;
using torneTec.Common.InterfaceDefinitions.DeviceInterfacesLib;
using torneTec.Common.Performance;
using torneTec.GlobalStateManagerInternalLib5;
using torneTec.VariablesManagement;

namespace torneTec.VariablesManagementLibrary.VariableServices
{
    /// <summary>
    /// The variable description represents a container with all variables that are edited in the experiment for a certain device.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IVsVariableDescription))]
    public class VmVsVariableDescription : VsVariableDescription, IVsPlatformVariableDescription
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VmVsVariableDescription"/> class.
        /// </summary>
        /// <param name="parent">The parent of the variable description.</param>
        /// <param name="variableDescription">The internal variable description.</param>
        public VmVsVariableDescription(VsVariableDescriptions parent, VariableDescription variableDescription)
            : base(parent)
        {
            // Set first because every later step reads VariableDescription.
            VariableDescription = variableDescription;

            //Check for any existing corresponding NI subsystem (could have been created by navigator load event interface to refer to the same platform.
            IDSNavigatorItem6 activeDeviceFolder = ProjectExperimentHelper.Instance.GetNiVariableDescriptions();
            // This item is only a search filter holding component, display name and type. This
            // code never adds it to the project.
            IDSNavigatorItem niVd = ProjectExperimentHelper.Instance.ProjectManager.NewItem();
            niVd.ComponentName = "VariablesManagement";
            niVd.DisplayName = variableDescription.Information.Name;
            niVd.Type = (int)DsProjectExperimentProjectItemTypeConstant.dsProjectExperimentVariableDescription;
            // Looks for an item matching the filter in the variable descriptions folder. If one is
            // found, the wrapper binds to it and returns, so no files are copied and no new items
            // are created.
            IDSNavigatorItem existingItem = activeDeviceFolder.GetNextItem(niVd, 0x10000000 | 0x2000000 | 0x400 | 0x200 | 0x100, 0);
            if (existingItem != null)
            {   
                //.. and initialize with data model objects of the new variable description.
                SynchronizeVariableDescriptionInternal(existingItem, variableDescription);
                return;
            }

            bool bWorking = true;
            string sOriginalStoragePath = ProjectExperimentHelper.Instance.GetActiveProject().GetStoragePath("VariablesManagement", null, Convert.ToInt32(DsProjectExperimentStoragePathSelectorConstant.dsProjectExperimentStoragePathAbsoluteProject));

            // With storage path P and description name TestVd, files go to P\TestVd.
            string sDestinationStoragePath = sOriginalStoragePath + @"\" + VariableDescription.Information.Name;
            // Starts as the variable descriptions folder. After the first item is created it is
            // replaced by that item, so later file items become its children.
            IDSNavigatorItem6 folder = ProjectExperimentHelper.Instance.GetNiVariableDescriptions();
            // Make sure target directoty exists.
            if (!Directory.Exists(sDestinationStoragePath))
            {
                // Created before the copy loop so that File.Copy has a target folder.
                Directory.CreateDirectory(sDestinationStoragePath);
            }
            // True only for the first related file. With files A, B and C, A becomes the main
            // description item and B and C become file items under it.
            bool bLinkingNeeded = true;
            // Stays true only when RelatedFiles is empty. In that case a single description item
            // with no file is created after the loop.
            bool bGroupOfVds = true;
            foreach (IVDRelatedFile rf in VariableDescription.RelatedFiles)
            {
                bGroupOfVds = false;
                string sFileName = Path.GetFileName(rf.FilePathName);
                string sOriginalFile = rf.FilePathName;
                string sDestinationFile = sDestinationStoragePath + @"\" + sFileName;
                int sType = 0;
                int sIcon = ProjectExperimentHelper.Instance.GetIconIndex("VariableDescription");
                int sFlags = 1024 | 512 | 256;

                if (bWorking)
                {
                    //Copy file create new item, insert it and expand parent item
                    try
                    {
                        // Overwrite is true, so an earlier copy in the destination is replaced.
                        System.IO.File.Copy(sOriginalFile, sDestinationFile, true);
                        // Make it writable
                        FileAttributes attribs = System.IO.File.GetAttributes(sDestinationFile);
                        // The read-only attribute is cleared on the copy so that the project's
                        // copy can be changed even if the source file was read-only.
                        if ((attribs & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                        {
                            attribs &= ~FileAttributes.ReadOnly;
                            System.IO.File.SetAttributes(sDestinationFile, attribs);
                        }                    
                        // A successful copy is reported as a text message.
                        ErrorServicesHelper helper2 = new ErrorServicesHelper(Messages.IDS_T_COPIEDFILE, DsUserErrorTypeConstant.dsUserErrorWarning, DsUserInterfaceTypeConstant.dsUserInterfaceTextMessages, sOriginalFile, sDestinationFile);
                        helper2.ShowMessage();
                    }
                    catch (Exception)
                    {
                        // A failed copy shows a modal ignore/retry message. The exception is not
                        // rethrown, so an item is still created for the file.
                        ErrorServicesHelper helper = new ErrorServicesHelper(Messages.IDS_COULDNOTCOPY, DsUserErrorTypeConstant.dsUserErrorIgnoreRetry, DsUserInterfaceTypeConstant.dsUserInterfaceModal, sOriginalFile, sDestinationFile);
                        helper.ShowMessage();
                    }
                }
                else
                {
                    sFlags |= 0x4;
                }
                string sDisplayName = VariableDescription.Information.Name;
                if (bLinkingNeeded)
                {
                    // Main Variable description item
                    sType = (int)DsProjectExperimentProjectItemTypeConstant.dsProjectExperimentVariableDescription;
                    sIcon = ProjectExperimentHelper.Instance.GetIconIndex("VariableDescription");
                    // Group descriptions get the plural icon.
                    if (VarDescHelper.Instance.IsGroupVariableDescription(VariableDescription))
                    {
                        sIcon = ProjectExperimentHelper.Instance.GetIconIndex("VariableDescriptions");
                    }
               }
                else
                {
                    // Non-first files are shown by file name as plain file items.
                    sDisplayName = Path.GetFileName(sFileName);
                    sType = (int)DsProjectExperimentProjectItemTypeConstant.dsProjectExperimentFile;
                    sIcon = ProjectExperimentHelper.Instance.GetIconIndex("File");
                    sFlags |= (int)JGridConstants.TreeItemFlags.TvfxAllowdeepcopy;
                    string sFileType = rf.FileType;
                    // A file type of "ApplicationImage", compared ignoring case, turns the item
                    // into an application image with its own icon.
                    if (string.Compare(sFileType, "ApplicationImage", true) == 0)
                    {
                        sType = (int)DsProjectExperimentProjectItemTypeConstant.dsProjectExperimentApplicationImage;
                        sIcon = ProjectExperimentHelper.Instance.GetIconIndex("ApplicationImage");
                    }
                }
                // Reads the description's option bits so its history tracking setting carries over
                // to the item flags.
                VDVariableDescriptionOptionsFlags vdoflags = (VDVariableDescriptionOptionsFlags)VariableDescription.Information.OptionsBitfieldSafe;
                if (((int)vdoflags & (int)VDVariableDescriptionOptionsFlags.isDisableHistoryTracking) == (int)VDVariableDescriptionOptionsFlags.isDisableHistoryTracking)
                {
                    sFlags |= 0x400; //Disable history tracking for this vd
                }
                // Name holds the copied file's name and StoragePath holds the destination folder,
                // so the item refers to the copied file.
                IDSNavigatorItem6 niItem = ProjectExperimentHelper.Instance.ProjectManager.NewItem() as IDSNavigatorItem6;
                niItem.ComponentName = "VariablesManagement";
                niItem.DisplayName = sDisplayName;
                niItem.Flags = sFlags;
                niItem.Icon = sIcon;
                niItem.Name = sFileName;
                niItem.Scope = (int)DsGeneralScopeTypeConstant.dsGeneralScopeTypeExperiment;
                niItem.StoragePath = sDestinationStoragePath;
                niItem.Type = sType;

                // The first item goes under the variable descriptions folder. Later items go under
                // the main item, because folder is reassigned below.
                ProjectExperimentHelper.Instance.GetActiveProject().AddItem(niItem, folder);

                // Update of ND is needed after property changes
                niItem.Modified = Convert.ToInt32(true);

                // Only the first item becomes NIVariableDescription. It is bound to the data
                // model, becomes the parent for the remaining files, is expanded and gets its info
                // text.
                if (bLinkingNeeded)
                {
                    NIVariableDescription = niItem;
                    SynchronizeVariableDescriptionInternal(niItem, VariableDescription);
                    folder = niItem;
                    folder.Expand((TreeExpandOptions)DsProjectExperimentTreeExpandOptionsConstant.dsProjectExperimentTreeExpandOptionsDefault);
                    ProjectExperimentHelper.Instance.AddVariableDescriptionNavigatorItemInfoText(niItem, VariableDescription);
                }
                bLinkingNeeded = false;
            }

            // Handles a description with no related files. Its Name is the description name
            // instead of a file name.
            if (bGroupOfVds)
            {
                IDSNavigatorItem6 niItem = ProjectExperimentHelper.Instance.ProjectManager.NewItem() as IDSNavigatorItem6;
                niItem.ComponentName = "VariablesManagement";
                niItem.DisplayName = VariableDescription.Information.Name;
                // This item is flagged as an original item and drawn in bold text.
                niItem.Flags = (int)DsProjectExperimentTreeItemFlagsConstant.dsProjectExperimentTvfxOriginalItem | (int)JGridConstants.ItemFlags.TiBoldtext;
                niItem.Icon = ProjectExperimentHelper.Instance.GetIconIndex("VariableDescription");
                niItem.Name = VariableDescription.Information.Name;
                niItem.Scope = (int)DsGeneralScopeTypeConstant.dsGeneralScopeTypeExperiment;
                niItem.StoragePath = sDestinationStoragePath;
                niItem.Type = (int)DsProjectExperimentProjectItemTypeConstant.dsProjectExperimentVariableDescription;
                // Preserve sdf file during migration
                niItem.ExtendedFlags |= (int)DsComponentExtendedItemFlagConstant.dsComponentExtendedItemFlagMigrateToArchive;

                ProjectExperimentHelper.Instance.GetActiveProject().AddItem(niItem, folder);

                // Binds the new item and its sub description items to the data model before
                // notifications refer to them.
                SynchronizeVariableDescriptionInternal(niItem, VariableDescription);
                if (VarDescHelper.Instance.IsGroupVariableDescription(VariableDescription))
                {
                    IVDVariableDescriptions subVariableDescriptions = VarDescHelper.Instance.GetSubVDVariableDescriptions(VariableDescription);
                    foreach (IVDVariableDescription subVariableDescription in subVariableDescriptions) 
                    {
                        // Sub descriptions are looked up under the new item. Only those with a
                        // subsystem item get a notification, together with their own platform
                        // name.
                        IDSNavigatorItem6 niSubsystem = ProjectExperimentHelper.Instance.GetNiVariableDescriptionSubsystemByNi(subVariableDescription.Information.Name, niItem);
                        if (niSubsystem != null)
                        {
                            string platformName = VarDescHelper.Instance.GetPlatformName(subVariableDescription);
                            GlobalStateManagerHelper.Instance.SendGlobalNotificationNewSubVariableDescription(subVariableDescription, platformName, VariableDescription, niSubsystem);
                        }
                     }

                }
              }
        }

        /// <summary>
        /// Gets the devices data model object for the project data manager.
        /// </summary>
        /// <value>The devices data model object.</value>
        public IDSNavigatorItem6 NIVariableDescription { get; set; }

        /// <summary>
        /// Gets the automation object.
        /// </summary>
        /// <returns>The automation variable description object.</returns>
        public override object AutomationObject
        {
            // A new automation object is built on each read, chosen by the data model's active
            // state.
            get 
            {
                object automationObject = null;
                if (Convert.ToBoolean(VariableDescription.Active))
                {
                    // Active descriptions give an object that carries the platform name and
                    // navigator item. Inactive ones give an object that wraps this instance.
                    automationObject = new XaActiveVariableDescription()
                    {
                        Platform = PlatformName,
                        NIVariableDescription = NIVariableDescription
                    };
                }
                else
                {
                    automationObject = new XaVariableDescription(this);
                }
                return automationObject;
            }
        }

        /// <summary>	
        /// Exports the variable description to the file system.	
        /// </summary>	
        /// <param name="targetFile">The target file path where the file will be exported.</param>
        public override void Export(string targetFile)
        {
            base.Export(targetFile);
        }

        /// <summary>
        /// Activates the internal variable description.
        /// </summary>
        public void Activate()
        {
            // Begin and End entries mark the whole activation in the log.
            Logging.WriteMessage("VariablesManagement", "VariableDescriptionActivate", "Begin");
            // Without an open project and experiment, only the log entries are written.
            if ((ProjectExperimentHelper.Instance.GetActiveProject() != null) && (ProjectExperimentHelper.Instance.GetActiveExperiment() != null))
            {
                // Preserve variable description status
                int curModified = NIVariableDescription.Modified;
                // Do nothing if one function state has changed to active, no generation is allowed
                if (Convert.ToBoolean(VariableDescription.Active) && ((NIVariableDescription.Flags & (int)DsProjectExperimentTreeItemFlagsConstant.dsProjectExperimentTvfxActive) != 0))
                {
                    // Do nothing
                    return;
                }
                // Reached when the data model or the item flag is not yet active, so activation
                // brings both into line. The Modified value saved above is written back afterward,
                // so these display flag changes leave the item's modified state as it was.
                NIVariableDescription.Flags |= (int)DsProjectExperimentTreeItemFlagsConstant.dsProjectExperimentTvfxActive; //active (set-only)     
                NIVariableDescription.TextMode |= 0x4;
                IDSNavigatorItems niLinkItemsSubsystem = NIVariableDescription.LinkItems;
                // Every link item gets the data model reference. Only those reporting Activated
                // also get the active flag.
                foreach (IDSNavigatorItem6 niItemSubsystem in niLinkItemsSubsystem)
                {
                    niItemSubsystem.UserDataUnknown = VariableDescription; // assure link to data model object for some commands
                    if (Convert.ToBoolean(niItemSubsystem.Activated))
                    {
                        niItemSubsystem.Flags |= (int)DsProjectExperimentTreeItemFlagsConstant.dsProjectExperimentTvfxActive;
                        niItemSubsystem.TextMode |= 0x4;
                    }
                }
                // Restore variable description status
                NIVariableDescription.Modified = curModified;

                // The data model is activated only if it is not already active.
                if (!Convert.ToBoolean(VariableDescription.Active))
                {
                    VariableDescription.Activate();
                }

                IVDVariables variables = VariableDescription.Variables;
                // Added after the data model is active.
                VariablesManagementHelper.Instance.AddUserDataRasters(VariableDescription); // integration of derivative rasters

                // update VSC
                VariableSelectionControlHelper.VSCAddVariableDescriptionNet(VariableDescription);
                // Only marks the selection control for refresh. The actual refresh happens when
                // the control opens or the user variables folder changes.
                VariableSelectionControlHelper.RefreshVSCNeeded = true; // Reset because of overhead, it is updated on each VSC opening or if user variables folder is changed

                // Looks up the platform link item by the description name and PlatformName, so
                // this depends on an earlier AssignPlatform.
                IDSNavigatorItem6 niLinkVdSubsystem = ProjectExperimentHelper.Instance.GetNiVariableDescriptionForPlatform(VariableDescription.Information.Name, PlatformName);
                GlobalStateManagerHelper.Instance.SendGlobalNotificationNewVariableDescription(VariableDescription, PlatformName, niLinkVdSubsystem);

                //Activated contained umbrella VDs
                if (VarDescHelper.Instance.IsGroupVariableDescription(VariableDescription))
                {
                    // Expanded recursively so the sub description link items exist in the tree
                    // before they are looked up below.
                    niLinkVdSubsystem.Expand((TreeExpandOptions)torneTec.ProjectExperimentInternalLib5.DsProjectExperimentTreeExpandOptionsConstant.dsProjectExperimentTreeExpandRecursive); // make sure all link items visible in tree
                    IVDVariableDescriptions subVds = VarDescHelper.Instance.GetSubVDVariableDescriptions(VariableDescription);
                    foreach (IVDVariableDescription subvd in subVds)
                    {
                        // Each sub description is activated only if it is not active yet.
                        if (!Convert.ToBoolean(subvd.Active))
                        {
                            subvd.Activate();
                        }
                        // Stays null when no subsystem item or no link item exists. With several
                        // link items, the last one is passed to the notification.
                        IDSNavigatorItem6 niVdSubsystem = null;
                        IDSNavigatorItem6 niSubVariableDescription = ProjectExperimentHelper.Instance.GetNiVariableDescriptionSubsystemByVd(subvd.Information.Name, VariableDescription);
                        if (niSubVariableDescription != null)
                        {
                            // Sub description items get the same active flag and text mode change
                            // as the main item.
                            niSubVariableDescription.Flags |= (int)DsProjectExperimentTreeItemFlagsConstant.dsProjectExperimentTvfxActive;
                            niSubVariableDescription.TextMode |= 0x4;
                            niSubVariableDescription.UserDataUnknown = subvd; // assure link to data model object for some commands
                            foreach (IDSNavigatorItem6 niItemSubsystem in niSubVariableDescription.LinkItems)
                            {
                                niItemSubsystem.UserDataUnknown = subvd; // assure link to data model object for some commands
                                niVdSubsystem = niItemSubsystem;
                            }
                        }
                        // Rasters and the notification are sent for each sub description, even one
                        // that has no navigator item.
                        VariablesManagementHelper.Instance.AddUserDataRasters(subvd); // integration of derivative rasters
                        // Each sub description reports its own platform, not this wrapper's
                        // PlatformName.
                        string platformName = VarDescHelper.Instance.GetPlatformName(subvd);
                        GlobalStateManagerHelper.Instance.SendGlobalNotificationNewVariableDescription(subvd, platformName, niVdSubsystem);
                    }
                }
            }
            Logging.WriteMessage("VariablesManagement", "VariableDescriptionActivate", "End");
        }

        /// <summary>
        /// Returns true when this variable description has been activated.
        /// </summary>
        /// <value><c>true</c> if this instance is active; otherwise, <c>false</c>.</value>
        public bool IsActive
        {
            // Active state comes from the navigator item flag, not the data model, so
            // NIVariableDescription must be set.
            get
            {
                return Convert.ToBoolean(NIVariableDescription.Flags & (int)DsProjectExperimentTreeItemFlagsConstant.dsProjectExperimentTvfxActive);
            }
        }

        /// <summary>
        /// Gets the name of the platform.
        /// </summary>
        /// <value>
        /// The platform name.
        /// </value>
        public string PlatformName { get; set; }

        /// <summary>
        /// Assigns the platform for the variable description.
        /// </summary>
        /// <param name="platformName">Name of the platform.</param>
        public void AssignPlatform(string platformName)
        {
            // Stored even when no platform item is found, so Activate can still use the name.
            PlatformName = platformName;

            IDSNavigatorItem6 niPlatform = ProjectExperimentHelper.Instance.GetNiPlatform(platformName);
            if (niPlatform != null)
            {
                // If a link item for this description already exists under the platform, nothing
                // more is created.
                IDSNavigatorItem6 niVdSubsystem = ProjectExperimentHelper.Instance.GetNiVariableDescriptionForPlatform(VariableDescription.Information.Name, platformName);
                if (niVdSubsystem == null)
                {
                    // Link item in existing experiment item subtree has to be created
                    niVdSubsystem = ProjectExperimentHelper.Instance.ProjectManager.NewItem() as IDSNavigatorItem6;

                    // The new link item points at the main description item.
                    niVdSubsystem.LinkedItem = NIVariableDescription;
                    niVdSubsystem.Flags |= (int)ProjectExperimentInternalLib5.DsProjectExperimentTreeItemFlagsConstant.dsProjectExperimentTvfxIsLinkItem;

                    // One of the existing subitems of vd items needs to be identified with itemkind DsProjectExperimentVariableDescription (vd subsystem)
                    IDSNavigatorItem6 niPreviousItem = null;
                    // A filter item used to find description items under the platform.
                    IDSNavigatorItem niFilter = ProjectExperimentHelper.Instance.ProjectManager.NewItem();
                    niFilter.ComponentName = "VariablesManagement";
                    niFilter.Type = (int)DsProjectExperimentProjectItemTypeConstant.dsProjectExperimentVariableDescription;
                    IDSNavigatorItems niItems = niPlatform.GetItems(niFilter, 0x400 | 0x4, 0);

                    // Keeps the last item whose direct parent is the platform, ignoring deeper
                    // matches.
                    foreach (IDSNavigatorItem niItem in niItems)
                    {
                        // make sure, found item is subitem
                        if (niPlatform == niItem.Parent)
                        {
                            niPreviousItem = niItem as IDSNavigatorItem6;
                        }
                    }

                    if (niPreviousItem != null)
                    {
                        // The link is ordered right after that item. For example, an item at
                        // position 3 puts the link at 4. With no such item the link goes to
                        // position 0.
                        niVdSubsystem.DependencyOrderPosition = niPreviousItem.DependencyOrderPosition + 1;
                    }
                    else
                    {
                        niVdSubsystem.DependencyOrderPosition = 0;
                    }

                    niVdSubsystem.ExtendedFlags |= 0x1; // always force toggled state to dirty
                    niVdSubsystem.LinkedFlagsMask |= (int)DsProjectExperimentTreeItemFlagsConstant.dsProjectExperimentTvfxActive; // unconditionally copy active flag to link item

                    // Create a new target like VariableDescription::TestVd
                    niVdSubsystem.Targets = string.Format("{0}{1}", "VariableDescription::", VariableDescription.Information.Name);

                    // The link is added to the project or the experiment to match the platform's
                    // scope. Any other scope leaves it unadded.
                    if (niPlatform.Scope == (int)DsGeneralScopeTypeConstant.dsGeneralScopeTypeProjectStatic)
                    {
                        ProjectExperimentHelper.Instance.GetActiveProject().AddItem(niVdSubsystem, niPlatform);
                    }
                    else if (niPlatform.Scope == (int)DsGeneralScopeTypeConstant.dsGeneralScopeTypeExperiment)
                    {
                        ProjectExperimentHelper.Instance.GetActiveExperiment().AddItem(niVdSubsystem, niPlatform);
                    }
                    // Event advising happens after the add, in either scope.
                    ProjectExperimentHelper.Instance.AdviseNavigatorItemEvents(niVdSubsystem);

                    /* Starting with DevMan 7.0 the method "SetVariableDescriptionForSubsystem" is needed when 
                     * assigning a platform that uses hardware architecture items, because those items are not 
                     * accessible by using the platform name only (in contrast to former devices). */
                    if (VarDescHelper.Instance.IsGroupVariableDescription(VariableDescription))
                    {
                        // For group descriptions, the device object for the platform receives the
                        // data model directly.
                        _Device device = PlatformManagementHelper.GetPlatform(platformName);

                        if (device != null)
                        {
                            device.VariableDescription = VariableDescription;

                            IVDVariableDescriptions subVds = VarDescHelper.Instance.GetSubVDVariableDescriptions(VariableDescription);
                            if (subVds != null)
                            {
                                foreach (IVDVariableDescription subVd in subVds)
                                {
                                    // Each sub description's navigator item is read as user data.
                                    // Its device info objects name further platforms that each get
                                    // their own link item.
                                    IDSNavigatorItem niSubVariableDescription = ProjectExperimentHelper.Instance.GetNiVariableDescriptionSubsystemByNi(subVd.Information.Name, NIVariableDescription);
                                    IVDUserData userData = niSubVariableDescription as IVDUserData;

                                    // Get platforms representing uuts referred by sub variable description
                                    foreach (object dataObject in userData.DataObjects)
                                    {
                                        IVDDeviceInfo deviceInfo = dataObject as IVDDeviceInfo;
                                        if (deviceInfo != null)
                                        {
                                            String deviceName = deviceInfo.Name;

                                            IDSNavigatorItem6 niPlatform2 = ProjectExperimentHelper.Instance.GetNiPlatform(deviceName);
                                            if (niPlatform2 != null)
                                            {
                                                // The link item reused from above is replaced by a
                                                // new one for each matching platform.
                                                niVdSubsystem = ProjectExperimentHelper.Instance.ProjectManager.NewItem() as IDSNavigatorItem6;

                                                niVdSubsystem.LinkedItem = niSubVariableDescription;
                                                niVdSubsystem.Flags |= (int)ProjectExperimentInternalLib5.DsProjectExperimentTreeItemFlagsConstant.dsProjectExperimentTvfxIsLinkItem;

                                                // Create a new target like VariableDescription::TestVd
                                                niVdSubsystem.Targets = string.Format("{0}{1}", "VariableDescription::", niSubVariableDescription.DisplayName);

                                                // Provide link to vd represented via ni item for delegation from link item to data object when calling automation interface on link item
                                                niVdSubsystem.UserDataUnknown = subVd;

                                                // Scope decides the container here as well, as it
                                                // does for the main link.
                                                if (niPlatform2.Scope == (int)DsGeneralScopeTypeConstant.dsGeneralScopeTypeProjectStatic)
                                                {
                                                    ProjectExperimentHelper.Instance.GetActiveProject().AddItem(niVdSubsystem, niPlatform2);
                                                }
                                                else if (niPlatform2.Scope == (int)DsGeneralScopeTypeConstant.dsGeneralScopeTypeExperiment)
                                                {
                                                    ProjectExperimentHelper.Instance.GetActiveExperiment().AddItem(niVdSubsystem, niPlatform2);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only clears PlatformName. The existing comments explain how the items get removed.
        /// </summary>
        public void Unassign()
        {
            // platform will be removed by "navigator item delete event handler"
            // navigator item representing vd will be auto deleted by vm as dependent item
            PlatformName = null;
        }

        /// <summary>
        /// Deactivates the internal variable description.
        /// </summary>
        public void Deactivate()
        {
            Logging.WriteMessage("VariablesManagement", "VariableDescriptionDeactivate", "Begin");
            // Does nothing unless the navigator item carries the active flag.
            if (IsActive)
            {
                // The notification is sent before any state changes, while VariableDescription is
                // still set.
                GlobalStateManagerHelper.Instance.SendGlobalNotification(32, GSMGlobalNotifyCommand.GSMCOMMAND, GSMItems.GSM_VARIBALE_DESCRIPTION, VariableDescription);

                // Here the root item's Modified value is preserved, not the description item's
                // own.
                int curModified = NIVariableDescription.RootItem.Modified;  // Preserve variable description status
                           
                // Clears exactly the flag and text mode bit that Activate sets.
                NIVariableDescription.Flags &= ~(int)DsProjectExperimentTreeItemFlagsConstant.dsProjectExperimentTvfxActive; //inactive (remove-only)
                NIVariableDescription.TextMode &= ~0x4; // use items default textmode again
            
                NIVariableDescription.RootItem.Modified = curModified; // Restore variable description status

                // Removed from the selection control while VariableDescription is still available.
                VariableSelectionControlHelper.VSCRemoveVariableDescriptionNet(VariableDescription);
                VariableSelectionControlHelper.RefreshVSCNeeded = true; // Reset because of overhead, it is updated on each VSC opening or if user variables folder is changed

                // After this the wrapper holds no data model. Activate and AutomationObject read
                // VariableDescription, so a description must be set again through
                // SetVdVariableDescription before they are used.
                VariableDescription.Deactivate();
                VariableDescription = null;
            }
            Logging.WriteMessage("VariablesManagement", "VariableDescriptionDeactivate", "End");
        }

        /// <summary>
        /// Synchronizes the navigator item with a vm object
        /// </summary>
        /// <param name="niVariableDescription">The navigator item to be synchronized.</param>
        /// <param name="vdVariableDescription">The vm object that is synchronized with the navigator item.</param>
        protected void SynchronizeVariableDescriptionInternal(IDSNavigatorItem niVariableDescription, IVDVariableDescription vdVariableDescription)
        {
            // A null item clears both the data model and the navigator binding.
            if (niVariableDescription == null)
            {
                SetVdVariableDescription(null);
                NIVariableDescription = null;
                return;
            }

            // If the item does not implement IDSNavigatorItem6, NIVariableDescription becomes null
            // and SetVdVariableDescription only stores the data model.
            NIVariableDescription = niVariableDescription as IDSNavigatorItem6;

            SetVdVariableDescription(vdVariableDescription);
        }

        protected void SetVdVariableDescription(IVDVariableDescription vdVariableDescription)
        {
            // Stored even when no navigator item is bound.
            VariableDescription = vdVariableDescription;

            if (NIVariableDescription != null)
            {
                // The main item and each of its link items get the data model, so commands on any
                // of them reach the same object.
                NIVariableDescription.UserDataUnknown = vdVariableDescription;

                IDSNavigatorItems niLinkItems = NIVariableDescription.LinkItems;
                foreach (IDSNavigatorItem niLinkVd in niLinkItems)
                {
                    niLinkVd.UserDataUnknown = vdVariableDescription;
                }

                // Can return null, which the check handles. Each sub description that has a
                // subsystem item gets the same binding on that item and on its link items.
                IVDVariableDescriptions variableDescriptions = VarDescHelper.Instance.GetSubVDVariableDescriptions(VariableDescription);
                if (variableDescriptions != null)
                {
                    foreach (IVDVariableDescription variableDescription in variableDescriptions)
                    {
                        IDSNavigatorItem6 niVdSubsystem = ProjectExperimentHelper.Instance.GetNiVariableDescriptionSubsystem(variableDescription);
                        if (niVdSubsystem != null)
                        {
                            niVdSubsystem.UserDataUnknown = variableDescription;
                            IDSNavigatorItems niVdLinkSubsystemItems = niVdSubsystem.LinkItems;
                            foreach (IDSNavigatorItem niVdLinkSubsystemItem in niVdLinkSubsystemItems)
                            {
                                niVdLinkSubsystemItem.UserDataUnknown = variableDescription;
                            }
                        }
                    }
                }
            }
        }
    }
}
