/*
 * Provides one shared helper, created on demand, for working with variable description databases.
 * It builds converter and database manager objects, opens and closes the current database behind a
 * wait cursor, and shows an error message box when a COMException occurs. It finds variable
 * descriptions by name and type, and reads or writes their related file entries and device data.
 * It marks navigator items as modified through ProjectExperimentHelper. Database and
 * VariableDescriptions are not cached: each read goes through a newly created
 * DatabaseManagerClass.
 */
using torneTec.Common.BasicVarDesc;
using torneTec.Common.VDConverterManager;

using CmnDSLib = torneTec.Common.DSCommon.DSLibrary;
using VariablesLib = torneTec.ToolAutomation.ControlDeskNG.Internal;
using System;
using System.Windows.Forms;
using torneTec.Common.DSCommon.DSLibrary;
using torneTec.ProjectExperimentInternalLib5;
using service = torneTec.CmnDSErrorServicesInterfacesLib;
using torneTec.VariablesManagementLibrary.Properties;
using torneTec.VariablesManagement;

namespace torneTec.VariablesManagementLibrary.Helpers
{
    /// <summary>
    /// The class has no access modifier, so it is internal to its assembly.
    /// </summary>
    class VarDescHelper
    {
        #region Variables
        /// <summary>
        /// Filled on the first read of Instance and set back to null by Terminate.
        /// </summary>
        static VarDescHelper varDescHelperInstance;
        /// <summary>
        /// Matched against IVDRelatedFile.FileType to find or update the application image entry,
        /// and written as the FileType of a newly created entry.
        /// </summary>
        private const string ApplicationImageBranchRelated = "ApplicationImage";
        /// <summary>
        /// Used both as the navigator query's ComponentName and as CreatedBySafe on newly created
        /// related files.
        /// </summary>
        private const string VariableManagement = "VariablesManagement";
        #endregion

        #region Constructor
        /// <summary>
        /// The constructor is public, so separate helpers can still be created besides the shared
        /// Instance.
        /// </summary>
        public VarDescHelper()
        {
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the VarDescHelper instance.
        /// </summary>
        /// <value>
        /// Returns instance of VarDescHelper.
        /// </value>
        public static VarDescHelper Instance
        {
            get
            {
                // The instance is created on first access and then reused until Terminate clears
                // the field.
                if (varDescHelperInstance == null)
                {
                    varDescHelperInstance = new VarDescHelper();
                }
                return varDescHelperInstance;
            }
        }
        #endregion

        #region Main Functions
        /// <summary>
        /// Terminates this instance.
        /// </summary>
        public static void Terminate()
        {
            // After this, the next Instance read creates a fresh helper.
            varDescHelperInstance = null;
        }

        /// <summary>
        /// To get ConverterManager COM Object
        /// </summary>
        public IVDConverterManager ConverterManager
        {
            // Every read builds a new VDConverterManagerClass, so callers never share one
            // converter manager through this property.
            get { return new VDConverterManagerClass(); }
        }

        /// <summary>
        /// To get DatabaseManager COM Object
        /// </summary>
        public torneTec.Common.BasicVarDesc.DatabaseManager DatabaseManager
        {
            // Likewise a new DatabaseManagerClass object is created on each read.
            get { return new DatabaseManagerClass(); }
        }

        /// <summary>
        /// Gets the database.
        /// </summary>
        /// <value>
        /// Returns instance of Database.
        /// </value>
        public Database Database
        {
            // Each access goes through a new manager, so code that reads Database several times
            // asks for the current database several times.
            get { return DatabaseManager.CurrentDatabase; }
        }

        /// <summary>
        /// Gets the variable descriptions.
        /// </summary>
        /// <value>
        /// Returns instance of VariableDescriptions.
        /// </value>
        public VariableDescriptions VariableDescriptions
        {
            get
            {
                VariableDescriptions _variableDescriptions = null;
                // Returns null when there is no current database, so callers must handle a null
                // collection.
                if (Database != null)
                {
                    _variableDescriptions = Database.VariableDescriptions;
                }
                return _variableDescriptions;
            }
        }

        /// <summary>
        /// To open Database
        /// </summary>
        /// <param name="database"></param>
        public bool OpenDatabase(string database)
        {
            bool isDbOpened = false;
            // The wait cursor is reset below in both outcomes, because a COMException from Open is
            // caught rather than propagated.
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                Database.Open(database);
                // The result becomes true only if Open returns without throwing.
                isDbOpened = true;
            }
            catch (System.Runtime.InteropServices.COMException comException)
            {
                ErrorServicesHelper errorServicesHelper;
                // Maximum 8 parameters can be passed by constructor 
                errorServicesHelper = new ErrorServicesHelper(Messages.IDS_E_OPEN_DATABASE, service.DsUserErrorTypeConstant.DsUserError, service.DsUserInterfaceTypeConstant.DsUserInterfaceMsgBox, database);
                errorServicesHelper.AddSubErrorException(comException, false);
                errorServicesHelper.ShowMessage();
            }
            Cursor.Current = Cursors.Default;
            return isDbOpened;
        }

        /// <summary>
        /// To close Database
        /// </summary>
        public bool CloseDatabase()
        {
            bool isClosed = false;
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                // No current database means nothing is done, no message is shown and false is
                // returned.
                if (Database != null)
                {
                    // Closing is done by terminating the variable descriptions held by
                    // VariableSelectionControlHelper; Database itself is not called here.
                    VariableSelectionControlHelper.TerminateVMVariableDescriptionsNet();
                    isClosed = true;
                }
            }
            catch (System.Runtime.InteropServices.COMException comException)
            {
                ErrorServicesHelper errorServicesHelper;
                // Maximum 8 parameters can be passed by constructor 
                errorServicesHelper = new ErrorServicesHelper(Messages.IDS_E_OPEN_DATABASE, service.DsUserErrorTypeConstant.DsUserError, service.DsUserInterfaceTypeConstant.DsUserInterfaceMsgBox, Database.Information.Name);
                errorServicesHelper.AddSubErrorException(comException, false);
                errorServicesHelper.ShowMessage();
            }
            Cursor.Current = Cursors.Default;
            return isClosed;
        }

        /// <summary>
        /// To get VariableDescription by VariableDescription name
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public IVDVariableDescription GetVariableDescriptionByName(string name)
        {
            IVDVariableDescription variableDescription = null;

            // The loop does not stop at a match, so with duplicate names the last match is
            // returned, and null if none matches. If VariableDescriptions is null the foreach
            // throws a NullReferenceException.
            foreach (IVDVariableDescription variable in VariableDescriptions)
            {
                if (variable.Information.Name == name)
                {
                    variableDescription = variable;
                }
            }
            return variableDescription;
        }

        /// <summary>
        /// To know if the VariableDescription is Main or not
        /// </summary>
        /// <param name="variableDescription"></param>
        /// <returns></returns>
        public bool IsMainVariableDescription(IVDVariableDescription variableDescription)
        {
            //When we are checking variable it should be Main or Group type VariableDescription
            return (VDVariableDescriptionTypeConstants.VDVariableDescriptionTypeMain == variableDescription.Information.Type || VDVariableDescriptionTypeConstants.VDVariableDescriptionTypeGroup == variableDescription.Information.Type);
        }

        /// <summary>
        /// To know if the VariableDescription is Group or not
        /// </summary>
        /// <param name="variableDescription"></param>
        /// <returns></returns>
        public bool IsGroupVariableDescription(IVDVariableDescription variableDescription)
        {
            //When we are checking variable it should be Group VariableDescription
            return (null != variableDescription && VDVariableDescriptionTypeConstants.VDVariableDescriptionTypeGroup == variableDescription.Information.Type);
        }

        /// <summary>
        /// To get child variable description for group
        /// </summary>
        /// <param name="variableDescription"></param>
        /// <returns></returns>
        public IVDVariableDescriptions GetSubVDVariableDescriptions(IVDVariableDescription variableDescription)
        {
            IVDVariableDescriptions variableDescriptions = null;
            // Returns null for a null or non-group description, or for one that does not expose
            // IVDVariableDescriptionGroup.
            if (IsGroupVariableDescription(variableDescription))
            {
                IVDVariableDescriptionGroup grpVarDesc = variableDescription as IVDVariableDescriptionGroup;
                if (null != grpVarDesc)
                {
                    variableDescriptions = grpVarDesc.VariableDescriptions;
                }
            }
            return variableDescriptions;
        }

        /// <summary>
        /// To set the variable to Modified
        /// </summary>
        /// <param name="variableDescription"></param>
        /// <param name="isModified"></param>
        public void SetVariableDescriptionModified(IVDVariableDescription variableDescription, bool isModified)
        {
            // The description's navigator item is updated only if one is found, while the database
            // item is always updated. Convert.ToInt32 turns true into 1 and false into 0.
            IDSNavigatorItem6 niVariableDesc = ProjectExperimentHelper.Instance.GetNiVariableDescription(variableDescription);
            if (niVariableDesc != null)
            {
                niVariableDesc.Modified = Convert.ToInt32(isModified);
            }
            ProjectExperimentHelper.Instance.GetNiDatabase().Modified = Convert.ToInt32(isModified);
        }

        /// <summary>
        /// To get Main file of the Variable Description
        /// </summary>
        /// <param name="variableDescription"></param>
        /// <returns></returns>
        public IVDRelatedFile GetMainRelatedFile(IVDVariableDescription variableDescription)
        {
            IVDRelatedFile vdRelatedFile = null;
            VDRelatedFileFlags relatedFileFlag;
            foreach (IVDRelatedFile relatedFile in variableDescription.RelatedFiles)
            {
                // The flag bitfield is converted to an int and tested by mask, so an entry
                // carrying the main-file bit together with other bits still matches. The first
                // such entry wins, and null is returned when there is none.
                relatedFileFlag = (VDRelatedFileFlags)Convert.ToInt32(relatedFile.FileFlagsBitfieldSafe);
                if ((relatedFileFlag & VDRelatedFileFlags.VDRelatedFileFlagMainFile) == VDRelatedFileFlags.VDRelatedFileFlagMainFile)
                {
                    vdRelatedFile = relatedFile;
                    break;
                }
            }
            return vdRelatedFile;
        }

        /// <summary>
        /// Gets the Application image related file.
        /// </summary>
        /// <param name="variableDescription">The variable description.</param>
        /// <returns></returns>
        public IVDRelatedFile GetApplicationImageRelatedFile(IVDVariableDescription variableDescription)
        {
            IVDRelatedFile vdRelatedFile = null;
            foreach (IVDRelatedFile relatedFile in variableDescription.RelatedFiles)
            {
                // The comparison here is exact and case-sensitive, and the first matching entry is
                // returned.
                if (relatedFile.FileType == ApplicationImageBranchRelated)
                {
                    vdRelatedFile = relatedFile;
                    break;
                }
            }
            return vdRelatedFile;
        }

        /// <summary>
        ///  Sets the application image related file of the variable description.
        /// </summary>
        /// <param name="vdVariableDescription">vdVariableDescription object</param>
        public void SetVdApplicationImage(IVDVariableDescription vdVariableDescription)
        {
            IDSNavigatorItem6 niVariableDesc = ProjectExperimentHelper.Instance.GetNiVariableDescription(vdVariableDescription);
            if (niVariableDesc != null)
            {
                // The navigator item is built only as a query template with ComponentName and Type
                // set, and is passed to GetItems to select matching child items of the
                // description.
                IDSNavigatorItem6 niVarManagementItem = ProjectExperimentHelper.Instance.ProjectManager.NewItem() as IDSNavigatorItem6;
                niVarManagementItem.ComponentName = VariableManagement;
                niVarManagementItem.Type = 30;

                IDSNavigatorItems automationItems = niVariableDesc.GetItems(niVarManagementItem, 1028, 0);
                foreach (IDSNavigatorItem6 item in automationItems)
                {
                    IDSNavigatorItem6 relatedItem = item as IDSNavigatorItem6;
                    if (relatedItem != null)
                    {
                        IDSNavigatorItem6 relatedItemParent = relatedItem.Parent as IDSNavigatorItem6;
                        // Only items that have a navigator parent contribute; their path is
                        // StoragePath and Name joined by a backslash.
                        if (relatedItemParent != null)
                        {
                            string automationFilePath = string.Format("{0}\\{1}", relatedItem.StoragePath, relatedItem.Name);
                            IVDUserData relatedFileData = vdVariableDescription as IVDUserData;
                            IVDRelatedFiles relatedFiles = vdVariableDescription.RelatedFiles;
                            if (null != relatedFiles)
                            {
                                foreach (IVDRelatedFile existingFile in relatedFiles)
                                {
                                    string relpath = existingFile.FileType;
                                    // The match is case-insensitive here, unlike in
                                    // GetApplicationImageRelatedFile, and every matching entry
                                    // receives the path. When several items are returned, the path
                                    // of the last one processed remains.
                                    if (string.Compare(relpath, ApplicationImageBranchRelated, true) == 0)
                                    {
                                        existingFile.FilePathName = automationFilePath;
                                    }
                                }
                            }
                            else
                            {
                                // With no related files yet, a new collection holding one
                                // ApplicationImage entry is created and attached to the
                                // description's user data objects.
                                relatedFiles = new RelatedFilesClass();
                                IVDRelatedFile relatedFile = new RelatedFileClass();
                                relatedFile.CreatedBySafe = VariableManagement;
                                relatedFile.FilePathName = automationFilePath;
                                relatedFile.FileType = ApplicationImageBranchRelated;
                                relatedFile = relatedFiles.Add(relatedFile);
                                relatedFileData.DataObjects.Add(relatedFiles);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Retrieves the platform name.
        /// </summary>
        /// <param name="variableDescription">The variable description.</param>
        /// <returns></returns>
        public string GetPlatformName(IVDVariableDescription variableDescription)
        {
            string name = string.Empty;
            IVDUserData userData = variableDescription as IVDUserData;
            // Returns the Name of the first data object that is an IVDDeviceInfo, or an empty
            // string when there is none.
            foreach (object data in userData.DataObjects)
            {
                IVDDeviceInfo deviceInfo = data as IVDDeviceInfo;
                if (deviceInfo != null)
                {
                    name = deviceInfo.Name;
                    break;
                }
            }
            return name;
        }
        #endregion
    }
}
