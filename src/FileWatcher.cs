/*
 * Watches the main related files of loaded variable descriptions and reacts when one of them
 * changes. One VariableDescriptionFileWatcher exists per distinct file path, and it holds every
 * description whose main file that path is; Add, Remove and UpdateVariableDescription keep this in
 * step, and Terminate tears it all down. A change event is routed by the stored
 * RebuildVariableDescriptionAction. The descriptions are either reloaded at once with the stored
 * options, or a single question window is shown whose Yes button reloads them with the options the
 * user ticked. Reloading stops the watcher, reloads each description, optionally forces offline
 * mode and downloads the application image, and reports each description through one message.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using torneTec.VariablesManagementLibrary.Interfaces;
using torneTec.Common.VDConverterManager;
using torneTec.Common.BasicVarDesc;
using System.Windows;
using System.Windows.Input;
using torneTec.Common.Types.Utilities;
using System.IO;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.InterfaceDefinitions.PlatformManagement.PlatformInterfaces;
using torneTec.VariablesManagementLibrary.Helpers;
using torneTec.VariablesManagementLibrary.Properties;
using torneTec.CmnDSErrorServicesInterfacesLib;
using torneTec.Common.Automation;
using torneTec.VariablesManagement;

namespace torneTec.VariablesManagementLibrary
{
    /// <summary>
    /// ClassInterfaceType.None means COM clients see this class only through IVmFileWatcher;
    /// Terminate and the handlers are not part of any COM interface.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class FileWatcher : IVmFileWatcher
    {
        /// <summary>
        /// One entry per watched file path; paths are compared ignoring case, so Add never creates
        /// a second watcher for the same file.
        /// </summary>
        private readonly List<VariableDescriptionFileWatcher> listVariableDescriptionFileWatcher =
            new List<VariableDescriptionFileWatcher>();

        /// <summary>
        /// The open question window, or null when none is shown; at most one exists at a time, and
        /// it carries its watcher in buttonYes.Tag.
        /// </summary>
        private RebuildVariableDescriptionActionPage rebuildVariableDescriptionActionPage;

        #region IVmFileWatcher

        /// <summary>
        /// Watches the main related file of a variable description; one watcher a file holds every variable description of that file.
        /// </summary>
        /// <param name="variableDescription">The variable description.</param>
        void IVmFileWatcher.Add(IVDVariableDescription variableDescription)
        {
            // A description without a main related file is not watched at all, and Remove later
            // finds nothing to take out for it.
            IVDRelatedFile mainRelatedFile = VarDescHelper.Instance.GetMainRelatedFile(variableDescription);
            if (mainRelatedFile != null)
            {
                // ignoreCase is true, so for example C:\Data\App and c:\data\app share one
                // watcher.
                VariableDescriptionFileWatcher variableDescriptionFileWatcher = listVariableDescriptionFileWatcher.Find(
                    watcher => string.Compare(watcher.FileFullPath, mainRelatedFile.FilePathName, true) == 0);
                if (variableDescriptionFileWatcher == null)
                {
                    // The handler is attached before Start, so no change reported after starting
                    // goes unhandled.
                    variableDescriptionFileWatcher = new VariableDescriptionFileWatcher(mainRelatedFile.FilePathName);
                    variableDescriptionFileWatcher.OnFileChanged += variableDescriptionFileWatcher_OnFileChanged;
                    listVariableDescriptionFileWatcher.Add(variableDescriptionFileWatcher);
                    variableDescriptionFileWatcher.Start();
                }
                // Whether the watcher is new or existing, the description joins its collection;
                // that collection is what a change event reloads or lists in the question.
                variableDescriptionFileWatcher.VariableDescriptions.Add(variableDescription as VariableDescription);
            }
        }

        /// <summary>
        /// Stops watching for a variable description; a watcher left empty is stopped.
        /// </summary>
        /// <param name="variableDescription">The variable description.</param>
        void IVmFileWatcher.Remove(IVDVariableDescription variableDescription)
        {
            // Only the first watcher found holding the description is changed.
            foreach (VariableDescriptionFileWatcher variableDescriptionFileWatcher in listVariableDescriptionFileWatcher)
            {
                // A non-null indexer result is taken to mean that this watcher holds the
                // description.
                if (variableDescriptionFileWatcher.VariableDescriptions[variableDescription] != null)
                {
                    variableDescriptionFileWatcher.VariableDescriptions.Remove(variableDescription);
                    // A watcher left with no descriptions is stopped and dropped, so its file is
                    // no longer watched and a later Add for the same path creates a new watcher.
                    if (variableDescriptionFileWatcher.VariableDescriptions.Count == 0)
                    {
                        variableDescriptionFileWatcher.Stop();
                        listVariableDescriptionFileWatcher.Remove(variableDescriptionFileWatcher);
                    }
                    // Leaving at once matters: the list may just have been changed, and a List
                    // enumerator throws if iteration goes on after a change.
                    break;
                }
            }
        }

        /// <summary>
        /// Swaps a description in place inside the watcher that holds the old one; the watcher
        /// keeps its path. If no watcher holds the old description, nothing changes and the new one
        /// is not added anywhere.
        /// </summary>
        void IVmFileWatcher.UpdateVariableDescription(IVDVariableDescription oldVariableDescription, IVDVariableDescription newVariableDescription)
        {
            foreach (VariableDescriptionFileWatcher variableDescriptionFileWatcher in listVariableDescriptionFileWatcher)
            {
                if (variableDescriptionFileWatcher.VariableDescriptions[oldVariableDescription] != null)
                {
                    variableDescriptionFileWatcher.VariableDescriptions.Remove(oldVariableDescription);
                    variableDescriptionFileWatcher.VariableDescriptions.Add(newVariableDescription as VariableDescription);
                    break;
                }
            }
        }

        #endregion //IVmFileWatcher


        /// <summary>
        /// Empties every watcher by removing index 0 until its count reaches zero, stops it, then
        /// clears the list; afterwards no file is watched and Add starts from an empty list.
        /// </summary>
        public void Terminate()
        {
            foreach (VariableDescriptionFileWatcher variableDescriptionFileWatcher in listVariableDescriptionFileWatcher)
            {
                while(variableDescriptionFileWatcher.VariableDescriptions.Count != 0)
                {
                    variableDescriptionFileWatcher.VariableDescriptions.Remove(0);
                }
                variableDescriptionFileWatcher.Stop();
            }
            listVariableDescriptionFileWatcher.Clear();
        }

        /// <summary>
        /// Runs for each change a watcher reports, and the sender identifies which file's
        /// descriptions are affected. The stored action is read on every call, so a change made
        /// through the automation object applies to the next event. DO_NOTHING and any other value
        /// fall through the switch, and nothing happens.
        /// </summary>
        public void variableDescriptionFileWatcher_OnFileChanged(
            string changedFileFullPath,
            VariableDescriptionFileWatcher sender)
        {
            VariablesManagementProperties variablesManagementProperties =
                    UserDataManagerHelper.Instance.VariablesManagementProperties;

            switch (variablesManagementProperties.RebuildVariableDescriptionAction)
            {
                case RebuildVariableDescriptionActionEnum.ASK_USER:
                    // If a question window is already open, this only brings it to the front; the
                    // new sender is not recorded.
                    CreateQuestionPropertyPage(sender);
                    break;

                case RebuildVariableDescriptionActionEnum.RELOAD_VARIABLE_DESCRIPTION:
                    // Here the reload options come from the stored settings, while the question
                    // path takes them from the check boxes.
                    ReloadVariableDescription(sender, variablesManagementProperties.RebuildVariableDescriptionAction_DownloadApplication, variablesManagementProperties.RebuildVariableDescriptionAction_ForceOfflineMode);
                    break;
            }
        }

        private void ButtonYesOnClick(object sender, RoutedEventArgs routedEventArgs)
        {
            // Both check box values and the Tag are read before TerminateQuestionPropertyPage,
            // which clears the Tag and drops the page reference. IsChecked is a nullable bool, so
            // .Value needs each box to hold true or false.
            bool downloadApplicationImage = rebuildVariableDescriptionActionPage.checkBoxDownloadApplicationImage.IsChecked.Value;
            bool forceOfflineMode = rebuildVariableDescriptionActionPage.checkBoxForceOfflineMode.IsChecked.Value;

            VariableDescriptionFileWatcher variableDescriptionFileWatcher =
                rebuildVariableDescriptionActionPage.buttonYes.Tag as VariableDescriptionFileWatcher;

            // The window is closed before the reload begins, so the reload does not run with the
            // question still showing.
            TerminateQuestionPropertyPage();

            ReloadVariableDescription(variableDescriptionFileWatcher, downloadApplicationImage, forceOfflineMode);
        }

        /// <summary>
        /// No and Escape both only close the window; the file change is then ignored and no reload
        /// happens.
        /// </summary>
        private void ButtonNoOnClick(object sender, RoutedEventArgs routedEventArgs)
        {
            TerminateQuestionPropertyPage();
        }

        private void WindowKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                TerminateQuestionPropertyPage();
            }
        }

        /// <summary>
        /// Stops the watcher for the whole reload and restarts it in the outer finally, so it is
        /// watching again even if a step throws. Each description on the watcher is handled
        /// separately, with its own message object that is shown in the inner finally.
        /// </summary>
        protected void ReloadVariableDescription(VariableDescriptionFileWatcher variableDescriptionFileWatcher, bool downloadApplicationImage, bool forceOfflineMode)
        {
            variableDescriptionFileWatcher.Stop();
            try
            {
                foreach (IVDVariableDescription variableDescription in variableDescriptionFileWatcher.VariableDescriptions)
                {
                    IVDRelatedFile variableDescriptionMainFile =
                        VarDescHelper.Instance.GetMainRelatedFile(variableDescription);

                    // A description whose main related file cannot be found is skipped without any
                    // message.
                    if (variableDescriptionMainFile != null)
                    {
                        ErrorServicesHelper errorHelper = new ErrorServicesHelper(Messages.IDS_I_CHANGED_VARIABLEDESCRIPTION_DETECTED,
                            DsUserErrorTypeConstant.DsInformation, DsUserInterfaceTypeConstant.DsLog, variableDescription.Information.Name);

                        // If a variable description is updated then the variablesmanagementapplication should automated
                        var isAutomated = AutomationFlag.IsAutomated;
                        // The previous IsAutomated value is restored in finally, so raising it for
                        // one description does not carry over to the next one or to the caller.
                        try
                        {
                            // The flag is raised only under the immediate-reload setting; a reload
                            // confirmed through the question window keeps the current value.
                            if (UserDataManagerHelper.Instance.VariablesManagementProperties.RebuildVariableDescriptionAction == RebuildVariableDescriptionActionEnum.RELOAD_VARIABLE_DESCRIPTION && !isAutomated)
                            {
                                AutomationFlag.IsAutomated = true;
                            }
                            if (File.Exists(variableDescriptionMainFile.FilePathName))
                            {
                                // There are three cases. Offline, the reload goes ahead. Online
                                // with forceOfflineMode, it goes ahead only if switching to
                                // offline succeeds. Online without it, the reload is refused and
                                // the not-possible messages are logged.
                                if (!GlobalStateManagerHelper.Instance.IsOnline || (GlobalStateManagerHelper.Instance.IsOnline && (forceOfflineMode == true)))
                                {
                                    bool reloadVarDesc = true;
                                    if (GlobalStateManagerHelper.Instance.IsOnline)
                                    {
                                        // ForceOfflineMode returns whether the switch worked;
                                        // false leads to the failed and force-offline-failed
                                        // messages below.
                                        reloadVarDesc = GlobalStateManagerHelper.Instance.ForceOfflineMode();
                                        if (reloadVarDesc)
                                        {
                                            errorHelper.AddSubMessage(Messages.IDS_E_REBUILD_VARIABLE_DESCRIPTION_ACTION_FORCE_OFFLINE_MODE_SUCCEEDED,
                                                DsUserErrorTypeConstant.DsInformation, DsUserInterfaceTypeConstant.DsLog);
                                        }
                                    }
                                    if (reloadVarDesc)
                                    {
                                        // The name is captured before the reload, because the
                                        // description is fetched again by this name afterwards for
                                        // the download.
                                        string varDescName = variableDescription.Information.Name;

                                        string platformName = VarDescHelper.Instance.GetPlatformName(variableDescription);
                                        if (VariableSelectionControlHelper.ReloadVariableDescriptionNet(variableDescription, platformName))
                                        {
                                            errorHelper.AddSubMessage(Messages.IDS_E_REBUILD_VARIABLE_DESCRIPTION_ACTION_RELOAD_SUCCEEDED,
                                                DsUserErrorTypeConstant.DsInformation, DsUserInterfaceTypeConstant.DsLog);

                                            // The download happens only after a successful reload.
                                            // If the platform does not support real-time
                                            // applications, or the new main file is missing, no
                                            // download message is added.
                                            if (downloadApplicationImage)
                                            {
                                                // Update VariableDescription
                                                IVDVariableDescription newVariableDescription = VarDescHelper.Instance.GetVariableDescriptionByName(varDescName);

                                                // download application image
                                                IExperimentPlatformAccess experimentPlatformAccess = ServiceAccess.GetService<IExperimentPlatformAccess>();
                                                IPlatformObject platformObject = experimentPlatformAccess.GetPlatform(platformName);
                                                string poname = platformObject.PoName;

                                                IPlatformManagementAccess pmAccess = ServiceAccess.GetService<IPlatformManagementAccess>();
                                                // The as cast yields null for a registered platform
                                                // that does not implement
                                                // IRTApplicationSupportingPlatform, and that skips
                                                // the download.
                                                IRTApplicationSupportingPlatform platformSupportingRtApp = pmAccess.RegisteredPlatforms[poname] as IRTApplicationSupportingPlatform;
                                                if (platformSupportingRtApp != null)
                                                {
                                                    // Get main realted file
                                                    IVDRelatedFile mainRelatedFile = VarDescHelper.Instance.GetMainRelatedFile(newVariableDescription);

                                                    if (mainRelatedFile != null && File.Exists(mainRelatedFile.FilePathName))
                                                    {
                                                        // The three segment flags are combined bitwise into
                                                        // one load option.
                                                        IRealTimeApplication realTimeApplication = platformSupportingRtApp.LoadRTApplication(mainRelatedFile.FilePathName,
                                                            LoadOption.DownloadSegments_DataType | LoadOption.DownloadSegments_Ecc | LoadOption.DownloadSegments_Code);
                                                        if (realTimeApplication != null)
                                                        {
                                                            errorHelper.AddSubMessage(Messages.IDS_E_REBUILD_VARIABLE_DESCRIPTION_ACTION_DOWNLOAD_SUCCEEDED,
                                                                DsUserErrorTypeConstant.DsInformation, DsUserInterfaceTypeConstant.DsLog, realTimeApplication.FullPath, realTimeApplication.Name, realTimeApplication.BuildDateTime);
                                                        }
                                                        else
                                                        {
                                                            // A null result from LoadRTApplication is reported
                                                            // as a download failure that names the file.
                                                            errorHelper.AddSubMessage(Messages.IDS_E_REBUILD_VARIABLE_DESCRIPTION_ACTION_DOWNLOAD_FAILED,
                                                                DsUserErrorTypeConstant.DsError, DsUserInterfaceTypeConstant.DsLog, mainRelatedFile.FilePathName);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            errorHelper.AddSubMessage(Messages.IDS_E_REBUILD_VARIABLE_DESCRIPTION_ACTION_RELOAD_FAILED,
                                                DsUserErrorTypeConstant.DsError, DsUserInterfaceTypeConstant.DsLog);
                                        }
                                    }
                                    else
                                    {
                                        errorHelper.AddSubMessage(Messages.IDS_E_REBUILD_VARIABLE_DESCRIPTION_ACTION_FAILED,
                                            DsUserErrorTypeConstant.DsError, DsUserInterfaceTypeConstant.DsLog, variableDescription.Information.Name);

                                        errorHelper.AddSubMessage(Messages.IDS_E_REBUILD_VARIABLE_DESCRIPTION_ACTION_FORCE_OFFLINE_MODE_FAILED,
                                            DsUserErrorTypeConstant.DsError, DsUserInterfaceTypeConstant.DsLog);
                                    }
                                }
                                else
                                {
                                    errorHelper.AddSubMessage(Messages.IDS_E_REBUILD_VARIABLE_DESCRIPTION_ACTION_FAILED,
                                        DsUserErrorTypeConstant.DsError, DsUserInterfaceTypeConstant.DsLog, variableDescription.Information.Name);

                                    errorHelper.AddSubMessage(Messages.IDS_E_REBUILD_VARIABLE_DESCRIPTION_ACTION_FORCE_OFFLINE_MODE_NOT_POSSIBLE,
                                        DsUserErrorTypeConstant.DsError, DsUserInterfaceTypeConstant.DsLog);
                                }
                            }
                            else
                            {
                                errorHelper.AddSubMessage(Messages.IDS_E_REBUILD_VARIABLE_DESCRIPTION_ACTION_FAILED,
                                    DsUserErrorTypeConstant.DsError, DsUserInterfaceTypeConstant.DsLog, variableDescription.Information.Name);


                                // The error names the main file path that the description still
                                // refers to but that is missing on disk.
                                errorHelper.AddSubMessage(Messages.IDS_E_FILE_NOT_EXISTS,
                                    DsUserErrorTypeConstant.DsError, DsUserInterfaceTypeConstant.DsLog, variableDescriptionMainFile.FilePathName);
                            }
                        }
                        finally
                        {
                            AutomationFlag.IsAutomated = isAutomated;

                            // Shown in finally, so each description that got this far yields its
                            // message even when a step throws.
                            errorHelper.ShowMessage();
                        }
                    }
                }
            }
            finally
            {
                variableDescriptionFileWatcher.Start();
            }
        }

        /// <summary>
        /// Keeps only one question window. A second change while it is open just activates it and
        /// leaves the first watcher in the Tag. Otherwise this builds the text from the watcher's
        /// description names, sets both check boxes from the stored settings, hooks up the buttons
        /// and Escape, and stores the watcher in buttonYes.Tag for ButtonYesOnClick.
        /// </summary>
        protected void CreateQuestionPropertyPage(VariableDescriptionFileWatcher variableDescriptionFileWatcher)
        {
            if (rebuildVariableDescriptionActionPage != null)
            {
                rebuildVariableDescriptionActionPage.Activate();
                return;
            }

            rebuildVariableDescriptionActionPage = new RebuildVariableDescriptionActionPage();

            // Set text.
            string variableDescriptionNames = null;
            // Names are joined with ", ", so descriptions A and B give "A, B". Starting from null
            // works because string concatenation treats null as empty; with no descriptions, the
            // argument stays null and formats as empty.
            for (int i = 0; i < variableDescriptionFileWatcher.VariableDescriptions.Count; ++i)
            {
                if (i != 0)
                {
                    variableDescriptionNames += ", ";
                }
                variableDescriptionNames += ((IVDVariableDescription)variableDescriptionFileWatcher.VariableDescriptions[i]).Information.Name;
            }
            rebuildVariableDescriptionActionPage.textBlock.Text = string.Format(Resources.RebuildVariableDescriptionActionPageText, variableDescriptionNames);

            // Set initial check box state.
            rebuildVariableDescriptionActionPage.checkBoxDownloadApplicationImage.IsChecked = UserDataManagerHelper.Instance.VariablesManagementProperties.RebuildVariableDescriptionAction_DownloadApplication;
            rebuildVariableDescriptionActionPage.checkBoxForceOfflineMode.IsChecked = UserDataManagerHelper.Instance.VariablesManagementProperties.RebuildVariableDescriptionAction_ForceOfflineMode;

            rebuildVariableDescriptionActionPage.buttonYes.Click += ButtonYesOnClick;
            rebuildVariableDescriptionActionPage.buttonNo.Click += ButtonNoOnClick;
            rebuildVariableDescriptionActionPage.KeyDown += WindowKeyDown;

            rebuildVariableDescriptionActionPage.buttonYes.Tag = variableDescriptionFileWatcher;
            rebuildVariableDescriptionActionPage.Show();

        }
        /// <summary>
        /// Does nothing when no window is open. The handlers are removed and the field is set to
        /// null, so the closed page is not reused and the next change opens a fresh one.
        /// </summary>
        protected void TerminateQuestionPropertyPage()
        {
            if (rebuildVariableDescriptionActionPage != null)
            {
                // Disable question when reload var desc.
                rebuildVariableDescriptionActionPage.buttonYes.Tag = null;
                rebuildVariableDescriptionActionPage.Close();
                
                rebuildVariableDescriptionActionPage.buttonYes.Click -= ButtonYesOnClick;
                rebuildVariableDescriptionActionPage.buttonNo.Click -= ButtonNoOnClick;
                rebuildVariableDescriptionActionPage.KeyDown -= WindowKeyDown;
                rebuildVariableDescriptionActionPage = null;
            }
        }
    }
}
