/*
 * Presents a variable description attached to a navigator item as rows of a property grid and
 * reports changes to those rows. Init stores the container that supplies the file-related values
 * and empties the meta-information list. SetVariableDescription then records the navigator item,
 * derives read-only mode from its flags, and fills the list with the description's visible meta
 * information. GetProperties builds the grid's rows from the reflected properties that currently
 * have a non-null value, plus one row per collected meta item. File-related getters use the
 * description only to decide whether to answer, and take their values from the container. The
 * On…Changed methods raise PropertyChanged so that bound rows refresh.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;

using torneTec.Common.BasicVarDesc;
using torneTec.CmnDSErrorServicesInterfacesLib;
using torneTec.ProjectExperimentInternalLib5;
using torneTec.Visualization;
using torneTec.Visualization.PropertyGrid;
using torneTec.VariablesManagement;
using torneTec.VariablesManagementLibrary.Helpers;

namespace torneTec.VariablesManagementLibrary
{
    /// <summary>
    /// en:<para>Adds variable description properties to CDLive property grid.</para>
    /// </summary>
    [ComVisible(true), ClassInterface(ClassInterfaceType.None)]
    public class VariableDescriptionProperties : CustomTypeDescriptor, INotifyPropertyChanged, IVariableDescriptionInit, IVariableDescriptionNotify
    {
        /// <summary>
        /// The navigator item whose properties are to be displayed
        /// </summary>
        private IDSNavigatorItem variableDescriptionNavigatorItem;

        /// <summary>
        /// Optional property container
        /// </summary>
        private IVariableDescriptionProperties variableDescriptionProperties;

        /// <summary>
        /// The meta informations.
        /// </summary>
        private List<MetaInformationItem> metaInformations = new List<MetaInformationItem>();

        /// <summary>
        /// Starts read-only, and stays so until SetVariableDescription finds the editable bit on a
        /// navigator item.
        /// </summary>
        private bool isReadOnly = true;

        #region IVariableDescriptionNotify Members
        /// <summary>
        /// Notification for changes in Variable Description.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public VariableDescriptionProperties()
        {
        }

        #region IVariableDescriptionInit Members

        /// <summary>
        /// en:<para>This method handles the init call from ControlDesk.</para>
        /// </summary>
        /// <param name="properties">ControlDesk related properties</param>
        public void Init(IVariableDescriptionProperties properties)
        {
            // Later file-related getters and setters dereference this container, so Init must run
            // before any of them; without it they throw NullReferenceException.
            this.variableDescriptionProperties = properties;
            // SetVariableDescription only appends to this list, so each new description needs a
            // preceding Init, or items from the earlier description remain and are listed again.
            this.metaInformations.Clear();
        }

        /// <summary>
        /// en:<para>Sets the variable description.</para>
        /// </summary>
        /// <param name="navigatoritem">DSNavigatorItem variable description is attached to as a WrappedXVariable </param>
        public void SetVariableDescription(object navigatoritem)
        {
            // A non-navigator argument leaves the stored item null, so VariableDescription returns
            // null and every description-based property answers with its empty default.
            variableDescriptionNavigatorItem = navigatoritem as IDSNavigatorItem;

            if (variableDescriptionNavigatorItem != null)
            {
                // The mask tests a single bit: a Flags value of 0x13 gives 0x13 & 16 = 16 and
                // becomes editable, while 0x0F gives 0 and stays read-only.
                const long EditableFlag = 16;
                if (0 != (variableDescriptionNavigatorItem.Flags & EditableFlag))
                {
                    this.IsReadOnly = false;
                }
                else
                {
                    this.IsReadOnly = true;
                }

                // VariableDescription is computed again on every access from the navigator item's
                // user data; it is not cached.
                if (this.VariableDescription != null)
                {
                    foreach (torneTec.Common.BasicVarDesc.MetaInformation actMetaInformation in VariableDescription.Information.MetaInformations)
                    {
                        // Each item is wrapped separately, so an exception while reading or
                        // wrapping one entry skips only that entry, and the rest are still
                        // collected.
                        try
                        {
                            // Only entries marked Visible become grid rows; each row receives the
                            // read-only state current at this moment, and a later change to
                            // IsReadOnly does not update rows already built.
                            if (VDMetaInformationVisibilityConstants.Visible == actMetaInformation.Visibility)
                            {
                                MetaInformationItem listItem = new MetaInformationItem(actMetaInformation, this.IsReadOnly);
                                this.metaInformations.Add(listItem);
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
        }


        /// <summary>
        /// en:<para>Gets the Navigator item attached to variable description.</para>
        /// </summary>
        public object GetVariableDescription()
        {
            // Returns the stored item itself, or null when the last argument was not an
            // IDSNavigatorItem.
            return this.variableDescriptionNavigatorItem;
        }


        /// <summary>
        /// en:<para>Returns the meta informations.</para>
        /// </summary>
        /// <returns>list of meta informations</returns>
        public List<MetaInformationItem> GetMetaInformations()
        {
            // Returns the live list rather than a copy, so changes made by a caller show up in the
            // next GetProperties.
            return metaInformations;
        }

        #endregion

        #region Description and Description Properties

        /// <summary>
        /// en:<para>Gets the variable description.</para>
        /// </summary>
        [Browsable(false)]
        public VariableDescription VariableDescription
        {
            get
            {
                VariableDescription variableDescription = null;
                
                if (variableDescriptionNavigatorItem != null)
                {
                    // The as-cast yields null when the user data is missing or is of another type;
                    // callers treat that the same as having no description.
                    variableDescription = variableDescriptionNavigatorItem.UserDataUnknown as VariableDescription;
                }

                return variableDescription;
            }
        }

        /// <summary>
        /// en:<para>Gets or sets if object is read only.</para>
        /// </summary>
        [Browsable(false)]
        public bool IsReadOnly
        {
            get
            {
                return isReadOnly;
            }
            set
            {
                isReadOnly = value;
            }
        }

        /// <summary>
        /// en:<para>Gets or sets file path name of variable description file.</para>
        /// </summary>
        [SortOrder(100), LocalizableCategory("PropertyGridCategoryGeneralProperties", "torneTec.VariablesManagementLibrary.Properties.Resources", "VariablesManagementLibrary", 1000), LocalizableDisplayName("PropertyGridPropertyVariableDescriptionSource", "torneTec.VariablesManagementLibrary.Properties.Resources", "VariablesManagementLibrary"), LocalizableDescription("PropertyGridPropertyVariableDescriptionSourceDescription", "torneTec.VariablesManagementLibrary.Properties.Resources", "VariablesManagementLibrary"), HelpID(0x14000000), ReadOnly(true), DependencyInvokeBinding("IsReadOnly", false)]
        public string VariableDescriptionFilePathName
        {
            get
            {
                string variableDescriptionFilePathName = string.Empty;

                // Returns an empty string when there is no description, when it has no related
                // files, or when the first entry is not a RelatedFile; only entry 0 is ever
                // consulted.
                if (this.VariableDescription != null)
                {
                    if (0 < this.VariableDescription.RelatedFiles.Count)
                    {
                        RelatedFile relatedFile = this.VariableDescription.RelatedFiles.Item(0) as RelatedFile;
                        if (relatedFile != null)
                        {
                            variableDescriptionFilePathName = relatedFile.FilePathName;
                        }
                    }
                }

                return variableDescriptionFilePathName;
            }
            set
            {
                // The setter writes to the Init container, whereas the getter reads the
                // description's first related file, so the two do not read and write the same
                // store.
                variableDescriptionProperties.VariableDescriptionFilePathName = value;
            }
        }

        /// <summary>
        /// en:<para>Gets or sets file date of variable description file in UTC.</para>
        /// </summary>
        [SortOrder(80), LocalizableCategory("PropertyGridCategoryGeneralProperties", "torneTec.VariablesManagementLibrary.Properties.Resources", "VariablesManagementLibrary", 1000), LocalizableDisplayName("PropertyGridPropertyVariableDescriptionFileDate", "torneTec.VariablesManagementLibrary.Properties.Resources", "VariablesManagementLibrary"), LocalizableDescription("PropertyGridPropertyVariableDescriptionFileDateDescription", "torneTec.VariablesManagementLibrary.Properties.Resources", "VariablesManagementLibrary"), HelpID(0x14000001), ReadOnly(true), DependencyInvokeBinding("IsReadOnly", false)]
        public string VariableDescriptionFileDate
        {
            get
            {
                string variableDescriptionFileDate = string.Empty;

                if (this.VariableDescription != null)
                {
                    // Appends " (UTC)" to whatever the container returns; the setter below
                    // forwards its value unchanged, so a value read from here and written back
                    // keeps that suffix.
                    variableDescriptionFileDate = this.variableDescriptionProperties.VariableDescriptionFileDate + " (UTC)";
                }

                return variableDescriptionFileDate;
            }
            set
            {
                this.variableDescriptionProperties.VariableDescriptionFileDate = value;
            }
        }

        /// <summary>
        /// en:<para>Gets file type of variable description file.</para>
        /// </summary>

        [SortOrder(50), LocalizableCategory("PropertyGridCategoryGeneralProperties", "torneTec.VariablesManagementLibrary.Properties.Resources", "VariablesManagementLibrary", 1000), LocalizableDisplayName("PropertyGridPropertyVariableDescriptionFileType", "torneTec.VariablesManagementLibrary.Properties.Resources", "VariablesManagementLibrary"), LocalizableDescription("PropertyGridPropertyVariableDescriptionFileTypeDescription", "torneTec.VariablesManagementLibrary.Properties.Resources", "VariablesManagementLibrary"), HelpID(0x14000002), DependencyInvokeBinding("IsReadOnly", false)]
        public string VariableDescriptionFileType
        {
            get
            {
                string variableDescriptionFileType = string.Empty;
                if (this.VariableDescription != null)
                {
                    // The description only gates the answer; the text itself comes from the Init
                    // container.
                    variableDescriptionFileType = this.variableDescriptionProperties.VariableDescriptionFileType;
                }

                return variableDescriptionFileType;
            }
        }

        /// <summary>
        /// en:<para>Gets tool which creates variable description file.</para>
        /// </summary>

        [SortOrder(30), LocalizableCategory("PropertyGridCategoryGeneralProperties", "torneTec.VariablesManagementLibrary.Properties.Resources", "VariablesManagementLibrary", 1000), LocalizableDisplayName("PropertyGridPropertyVariableDescriptionFileCreatedBy", "torneTec.VariablesManagementLibrary.Properties.Resources", "VariablesManagementLibrary"), LocalizableDescription("PropertyGridPropertyVariableDescriptionFileCreatedByDescription", "torneTec.VariablesManagementLibrary.Properties.Resources", "VariablesManagementLibrary"), HelpID(0x14000003), DependencyInvokeBinding("IsReadOnly", false)]
        public string VariableDescriptionFileCreatedBy
        {
            get
            {
                string variableDescriptionFileCreatedBy = string.Empty;

                if (this.VariableDescription != null)
                {
                    // Like the file type, the creator text comes from the container and is empty
                    // when no description is attached.
                    variableDescriptionFileCreatedBy = this.variableDescriptionProperties.VariableDescriptionFileCreatedBy;
                }
                return variableDescriptionFileCreatedBy;
            }
        }
        #endregion

        #region EPK Properties

        /// <summary>
        /// en:<para>Gets or sets the Electronic Program Key Identifier</para>
        /// </summary>
        [LocalizableCategory("PropertyGridCategoryEPK", "torneTec.VariablesManagementLibrary.Properties.Resources", "VariablesManagementLibrary", 100), LocalizableDisplayName("PropertyGridPropertyEPROMIdentifier", "torneTec.VariablesManagementLibrary.Properties.Resources", "VariablesManagementLibrary"), LocalizableDescription("PropertyGridPropertyEPROMIdentifierDescription", "torneTec.VariablesManagementLibrary.Properties.Resources", "VariablesManagementLibrary"), HelpID(0x14000004), DependencyInvokeBinding("IsReadOnly", false)]
        public string EpromIdentifier
        {
            get
            {
                string epromIdentifier = string.Empty;

                if (VariableDescription != null)
                {
                    // The as-cast gives null when the value is not a string, and GetProperties
                    // drops properties whose value is null, so the row then disappears from the
                    // grid instead of showing blank.
                    epromIdentifier = VariableDescription.Information.EPROMIdentifierSafe as string;
                }

                return epromIdentifier;
            }
            set
            {
                // Failures while setting are reported to the user in a message box and are not
                // rethrown, so the grid's edit completes without an exception.
                try
                {
                    if (this.VariableDescription != null)
                    {
                        VariableDescription.Information.EPROMIdentifier = value;
                    }
                }
                catch (Exception exception)
                {
                    // Builds a basic message-box error whose text is the exception message.
                    ErrorServicesHelper helper = new ErrorServicesHelper(Messages.IDS_T_STRING, DsUserErrorTypeConstant.DsUserErrorTypeError, DsUserInterfaceTypeConstant.DsUserInterfaceTypeBasicMsgBox, exception.Message);
                    helper.ShowMessage();
                }
            }
        }

        /// <summary>
        /// en:<para>Gets or sets the Electronic Program Key Identifier Address</para>
        /// </summary>
        [LocalizableCategory("PropertyGridCategoryEPK", "torneTec.VariablesManagementLibrary.Properties.Resources", "VariablesManagementLibrary", 100), LocalizableDisplayName("PropertyGridPropertyEPROMIdentifierAddress", "torneTec.VariablesManagementLibrary.Properties.Resources", "VariablesManagementLibrary"), LocalizableDescription("PropertyGridPropertyEPROMIdentifierAddressDescription", "torneTec.VariablesManagementLibrary.Properties.Resources", "VariablesManagementLibrary"), HelpID(0x14000005), DependencyInvokeBinding("IsReadOnly", false)]
        public string EpromIdentifierAddress
        {
            get
            {
                string epromIdentifierAddress = string.Empty;

                if (VariableDescription != null)
                {
                    // Null handling matches EpromIdentifier: a non-string value hides this row in
                    // GetProperties.
                    epromIdentifierAddress = VariableDescription.Information.EPROMIdentifierAddressSafe as string;
                }

                return epromIdentifierAddress;
            }
            set
            {
                try
                {
                    if (this.VariableDescription != null)
                    {
                        // Assigned only when a description is present; with none, the edit is
                        // silently ignored.
                        VariableDescription.Information.EPROMIdentifierAddress = value;
                    }
                }
                catch (Exception exception)
                {
                    ErrorServicesHelper helper = new ErrorServicesHelper(Messages.IDS_T_STRING, DsUserErrorTypeConstant.DsUserErrorTypeError, DsUserInterfaceTypeConstant.DsUserInterfaceTypeBasicMsgBox, exception.Message);
                    helper.ShowMessage();
                }
            }
        }
        #endregion

        #region INotifyPropertyChanged Member

        /// <summary>
        /// en:<para>This method is called when variable description file path name properties changed. It raises the PropertyChanged event.</para>
        /// </summary>
        public void OnVariableDescriptionFilePathNameChanged()
        {
            // The string must equal the property name exactly for the grid to refresh the right
            // row; renaming a property requires updating its notifier.
            OnPropertyChanged("VariableDescriptionFilePathName");
        }

        /// <summary>
        /// en:<para>This method is called when variable description file date properties changed. It raises the PropertyChanged event.</para>
        /// </summary>
        public void OnVariableDescriptionFileDateChanged()
        {
            OnPropertyChanged("VariableDescriptionFileDate");
        }

        /// <summary>
        /// en:<para>This method is called when variable description file type properties changed. It raises the PropertyChanged event.</para>
        /// </summary>
        public void OnVariableDescriptionFileTypeChanged()
        {
            OnPropertyChanged("VariableDescriptionFileType");
        }

        /// <summary>
        /// en:<para>This method is called when variable description file creator changed. It raises the PropertyChanged event.</para>
        /// </summary>
        public void OnVariableDescriptionFileCreatedByChanged()
        {
            OnPropertyChanged("VariableDescriptionFileCreatedBy");
        }

        /// <summary>
        /// en:<para>Raises the PropertyChanged event.</para>
        /// </summary>
        /// <param name="propertyName">Name to be displayed in the property grid</param>
        protected internal void OnPropertyChanged(string propertyName) 
        {   
            // With no subscribers the notification is skipped.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion


        #region CustomTypeDescriptor Overrides

        /// <summary>
        /// en:<para>Method to build up dynamically offered properties.</para>
        /// </summary>
        /// <returns>PropertyDescriptorCollection</returns>
        public override PropertyDescriptorCollection GetProperties()
        {
            // To grant the set or get calls we call here GetProperties from the super class
            PropertyDescriptorCollection defaultProperties = TypeDescriptor.GetProperties(this, true);

            // The base lookup passes true to bypass this custom descriptor and avoid recursing
            // into this override. Each getter is then invoked, and only properties whose value is
            // not null are kept, so empty strings remain while null strings are hidden.
            PropertyDescriptorCollection propertyDescriptorCollection = new PropertyDescriptorCollection(null);
            foreach (PropertyDescriptor pd in defaultProperties)
            {
                if (null != pd.GetValue(this))
                {
                    propertyDescriptorCollection.Add(pd);
                }
            }

            bool itemsAreBrowseable = true;

            // One attribute array is shared by every meta-information row, placing them all in the
            // meta-information category and binding their editability to IsReadOnly.
            Attribute[] attributes = new Attribute[] 
                                        {
                                            new LocalizableCategoryAttribute("PropertyGridCategoryMetaInformation", "torneTec.VariablesManagementLibrary.Properties.Resources", "VariablesManagementLibrary", 50),
                                            new BrowsableAttribute(itemsAreBrowseable),
                                            new DependencyInvokeBindingAttribute("IsReadOnly", false)
                                            };

            foreach (MetaInformationItem metaInformationItem in this.metaInformations)
            {
                // Each row is named after its meta item and wraps that item, so the grid reads and
                // edits through the item rather than through a property of this class.
                propertyDescriptorCollection.Add(new VariableDescriptionPropertyDescriptor(metaInformationItem.Name, attributes, metaInformationItem));
            }

            return propertyDescriptorCollection;
        }


        /// <summary>
        /// en:<para>The Owner is our implementing class VariableDescriptionProperties. For all PropertyDescriptors in the PropertyDescriptorCollection this method will be called. This is an ComVisible called method.</para>
        /// </summary>
        /// <param name="pd">PropertyDescriptor</param>
        /// <returns>Object representing the Owner</returns>
        public override object GetPropertyOwner(PropertyDescriptor pd)
        {
            // Every descriptor, including the meta rows, reports this object as owner, so the grid
            // directs each get and set call here.
            return this;
        }
        #endregion
    }
}
