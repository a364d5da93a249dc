/*
 * Holds the variable management user settings, copies them into the variable selection control,
 * saves and restores them, and backs the matching options page. The boolean setters pass each
 * change straight to VariableSelectionControlHelper, so Deserialize and SaveChanges, which both
 * assign through those setters, also update the control. Serialize and Deserialize share one
 * "VariablesManagement" section whose "Properties" subsection holds the flags, the control's own
 * options, the options of each database-update converter and a hex string of the binary-serialized
 * "Combined Filter". The options page calls FireValueChanged on edits, SaveChanges to read its
 * controls back, and OnClosing to drop the page and clear the modified flag.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using torneTec.Common.Dialogs;
using torneTec.Common.LogicalExpressions;
using torneTec.Common.OptionsPages;
using torneTec.Common.Serialization;
using torneTec.Common.Types.Serialization;
using torneTec.Common.Types.Utilities;
using torneTec.Common.UserData;
using torneTec.Common.VariableServicesInterfaces;
using torneTec.Common.VariableServicesInterfaces.FilterExpressions;
using torneTec.Common.VDConverterManager;
using torneTec.Common.xDeskControlsOptions;
using torneTec.VariablesManagementLibrary.Helpers;
using torneTec.VariablesManagementLibrary.Interfaces;
using System.Windows.Data;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;


namespace torneTec.VariablesManagementLibrary
{
    /// <summary>
    /// Contains the properties of the torneTec.VariablesManagementLibrary namespace.
    /// The instance of this implementation can be accessed via ServiceAccess.
    /// </summary>
    /// <example>    
    /// This sample shows how to get the corresponding properties instance.
    /// <code>
    /// IVariablesManagementProperties variablesManagementLibraryProps = torneTec.Common.Types.Utilities.ServiceAccess.GetService&lt;IVariablesManagementProperties&gt;();
    /// </code>
    /// </example>
    [ClassInterface(ClassInterfaceType.None),
    ComVisible(true)]
    public class VariablesManagementProperties : IDSUserDataInternal, IOptionsPage, IVariablesManagementProperties, IValueConverter
    {
        #region VariablesManagementProperties members

        /// <summary>
        /// The setter shows or hides the control's button area on every assignment, even when the
        /// value does not change, so each assignment from Deserialize or SaveChanges calls the
        /// helper again.
        /// </summary>
        public bool OperationButtons
        {
            get
            {
                return operationButtons;
            }
            set
            {
                operationButtons = value;
                if (operationButtons == true)
                {
                    VariableSelectionControlHelper.VSCShowButtonAreaNet();
                }
                else
                {
                    VariableSelectionControlHelper.VSCHideButtonAreaNet();
                }
            }
        }

        /// <summary>
        /// The new value is always passed to the control, but the control is refreshed only when
        /// the flags it returns have bit value 4 set. Otherwise the new order is stored in the
        /// control and no refresh happens here.
        /// </summary>
        public bool DisplaySubsystemsFirst
        {
            get
            {
                return displaySubsystemsFirst;
            }
            set
            {
                displaySubsystemsFirst = value;
                VariableSelectionControlHelper.VSCSetDisplaySubSystemFirstNet(displaySubsystemsFirst);
                uint flags = VariableSelectionControlHelper.VSCGetFlagsNet();
                if (System.Convert.ToBoolean(flags & 4u))
                {
                    VariableSelectionControlHelper.VSCRefreshNet();
                }
            }
        }

        /// <summary>
        /// Unlike the other two flags, this setter acts only on a real change. It copies the value
        /// into the control's DisplayAllVariablesInRoot option and refreshes the control. Assigning
        /// the current value leaves the control untouched.
        /// </summary>
        public bool CollectVariablesFromSubgroups
        {
            get
            {
                return collectVariablesFromSubgroups;
            }
            set
            {
                if (collectVariablesFromSubgroups != value)
                {
                    collectVariablesFromSubgroups = value;
                    IDsVSCOptions vscOptions = VariableSelectionControlHelper.VSCGetOptionsNet();
                    vscOptions.DisplayAllVariablesInRoot = value;
                    VariableSelectionControlHelper.VSCRefreshNet();
                }
            }
        }

        /// <summary>
        /// Plain auto-property. Neither Serialize nor Deserialize writes or reads it.
        /// </summary>
        public string LastDirectory
        {
            get;
            set;
        }

        /// <summary>
        /// The rebuild settings are plain auto-properties with no side effect. They are persisted
        /// by Serialize and set by Deserialize and SaveChanges.
        /// </summary>
        public RebuildVariableDescriptionActionEnum RebuildVariableDescriptionAction
        {
            get;
            set;
        }

        public bool RebuildVariableDescriptionAction_DownloadApplication
        {
            get;
            set;
        }

        public bool RebuildVariableDescriptionAction_ForceOfflineMode
        {
            get;
            set;
        }

        /// <summary>
        /// Reads the whole "VariablesManagement" tree from the stream. When it has a "Properties"
        /// subsection, the values are restored in this order: control options, converter options,
        /// flags, rebuild settings, combined filter. Without that subsection, no setting changes.
        /// </summary>
        public void Deserialize(IDSSerialize stream)
        {
            SectionTreeStorage propertySection = new SectionTreeStorage("VariablesManagement");
            propertySection.Deserialize(stream);
            SectionTreeStorage sectionTreeStorageProperties = propertySection.FindSection("Properties");
            if (sectionTreeStorageProperties != null)
            {
                IDsVSCOptions vscOptions = torneTec.VariablesManagementLibrary.Helpers.VariableSelectionControlHelper.VSCGetOptionsNet();
                vscOptions.Deserialize(sectionTreeStorageProperties);

                IVDConverterManager vdConverterManager = new VDConverterManagerClass();
                // Only converters of type CMPT_VD_DATABASE_UPDATE are restored. Their options are
                // looked up by the extension with a leading dot, so FileExtension "abc" gives
                // ".abc". Each converter reads its own values from the same Properties subsection
                // that Serialize wrote them into.
                foreach (IVDConverterInformation converter in (IVDConverterInformations)vdConverterManager.ConverterInformations)
                {
                    if (converter.Type == CMParserTypeConstants.CMPT_VD_DATABASE_UPDATE)
                    {
                        string converterExtensionWithpoint = "." + converter.FileExtension;
                        IVDImportExportOptions converterOptions = vdConverterManager.GetConverterOptions(converterExtensionWithpoint, CMParserTypeConstants.CMPT_VD_DATABASE_UPDATE, "");
                        IVDImportExportOptionsInternal converterOptionsInternal = converterOptions as IVDImportExportOptionsInternal;
                        converterOptionsInternal.DeserializeOptions(sectionTreeStorageProperties);
                    }
                }

                // A missing key makes FindValue feed Convert.ToBoolean with no value, and the flag
                // then becomes false. Assigning through the setters also reapplies each flag to
                // the control.
                OperationButtons = System.Convert.ToBoolean(sectionTreeStorageProperties.FindValue("OperationButtons"));
                DisplaySubsystemsFirst = System.Convert.ToBoolean(sectionTreeStorageProperties.FindValue("DisplaySubsystemsFirst"));
                CollectVariablesFromSubgroups = System.Convert.ToBoolean(sectionTreeStorageProperties.FindValue("CollectVariablesFromSubgroups"));
                // DisplayAllVariablesInRoot is copied again here because the setter above writes
                // it only when the flag changed, while vscOptions.Deserialize may already have set
                // it from its own stored value. This way the stored flag always wins.
                if (vscOptions != null)
                {
                    vscOptions.DisplayAllVariablesInRoot = CollectVariablesFromSubgroups;
                }
                // The action was stored as an enum value and is read back as an int. A missing key
                // gives 0 through Convert.ToInt32.
                RebuildVariableDescriptionAction = (RebuildVariableDescriptionActionEnum)System.Convert.ToInt32(sectionTreeStorageProperties.FindValue("RebuildVariableDescriptionAction"));
                RebuildVariableDescriptionAction_DownloadApplication = System.Convert.ToBoolean(sectionTreeStorageProperties.FindValue("RebuildVariableDescriptionAction_DownloadApplication"));
                RebuildVariableDescriptionAction_ForceOfflineMode = System.Convert.ToBoolean(sectionTreeStorageProperties.FindValue("RebuildVariableDescriptionAction_ForceOfflineMode"));
                // Runs last, after the control and converter options are restored. It replaces the
                // live "Combined Filter" expression only if one already exists.
                DeserializeCombinedFilter(sectionTreeStorageProperties);
            }
        }

        public UserSettingsLevel Level
        {
            get;
            set;
        }

        public IDSUserDataInternal Parent
        {
            get;
            set;
        }

        /// <summary>
        /// Builds a fresh section tree in memory and writes it to the caller's stream only at the
        /// end. All the sub-writers below therefore go into the Properties subsection first.
        /// </summary>
        public void Serialize(IDSSerialize stream)
        {
            SectionTreeStorage propertySection = new SectionTreeStorage("VariablesManagement");

            SectionTreeStorage sectionTreeStorageProperties = new SectionTreeStorage("Properties");
            propertySection.AddSubSection(sectionTreeStorageProperties);

            sectionTreeStorageProperties["OperationButtons"] = OperationButtons;
            sectionTreeStorageProperties["DisplaySubsystemsFirst"] = DisplaySubsystemsFirst;
            sectionTreeStorageProperties["CollectVariablesFromSubgroups"] = CollectVariablesFromSubgroups;
            sectionTreeStorageProperties["RebuildVariableDescriptionAction"] = RebuildVariableDescriptionAction;
            sectionTreeStorageProperties["RebuildVariableDescriptionAction_DownloadApplication"] = RebuildVariableDescriptionAction_DownloadApplication;
            sectionTreeStorageProperties["RebuildVariableDescriptionAction_ForceOfflineMode"] = RebuildVariableDescriptionAction_ForceOfflineMode;

            // The Properties subsection itself is opened as a write stream. The control options
            // and converter options are written into it next to the flags, which is why
            // Deserialize can hand that same subsection to their readers.
            IDSSerialize propertyStream = sectionTreeStorageProperties;
            propertyStream.OpenStream(StreamMode.Write, "");
            IDsVSCOptions vscOptions = torneTec.VariablesManagementLibrary.Helpers.VariableSelectionControlHelper.VSCGetOptionsNet();
            vscOptions.Serialize(propertyStream);
            // The combined filter is stored as one more key in the same subsection, under the name
            // DeserializeCombinedFilter looks up.
            SerializeCombinedFilter(sectionTreeStorageProperties);

            IVDConverterManager vdConverterManager = new VDConverterManagerClass();
            foreach (IVDConverterInformation converter in (IVDConverterInformations)vdConverterManager.ConverterInformations)
            {
                if (converter.Type == CMParserTypeConstants.CMPT_VD_DATABASE_UPDATE)
                {
                    string converterExtensionWithpoint = "." + converter.FileExtension;
                    IVDImportExportOptions converterOptions = vdConverterManager.GetConverterOptions(converterExtensionWithpoint, CMParserTypeConstants.CMPT_VD_DATABASE_UPDATE, "");
                    IVDImportExportOptionsInternal converterOptionsInternal = converterOptions as IVDImportExportOptionsInternal;
                    converterOptionsInternal.SerializeOptions(propertyStream);
                }
            }

            // Only this call writes the finished tree, including everything added through
            // propertyStream, to the caller's stream.
            propertySection.Serialize(stream);
        }

        /// <summary>
        /// On close of the options dialog
        /// delete the PropertyPage handle
        /// Sets the IsModified value false.
        /// </summary>
        public void OnClosing()
        {
            // SaveChanges reads its values from this page reference. Clearing IsModified as well
            // means a later SaveChanges returns at once and does not reach the cleared reference.
            UserDataManagerHelper.Instance.VariablesPropertyPage = null;
            IsModified = false;
        }

        /// <summary>
        /// If IsModified is true saves the new settings.
        /// </summary>
        public void SaveChanges()
        {
            // Settings are read back only after FireValueChanged has marked the page as modified.
            // The flags are assigned through their setters, so the control follows the new values
            // straight away.
            if (IsModified == true)
            {
                OperationButtons = System.Convert.ToBoolean(UserDataManagerHelper.Instance.VariablesPropertyPage.checkBoxOperationButtons.IsChecked);
                DisplaySubsystemsFirst = System.Convert.ToBoolean(UserDataManagerHelper.Instance.VariablesPropertyPage.checkBoxDisplaySubsystemsFirst.IsChecked);
                CollectVariablesFromSubgroups = System.Convert.ToBoolean(UserDataManagerHelper.Instance.VariablesPropertyPage.checkBoxCollectVariablesFromSubgroupsInRoot.IsChecked);
                // The radio buttons are checked one after another. If more than one were checked,
                // the last match would win, and if none is checked the previous action is kept.
                if (UserDataManagerHelper.Instance.VariablesPropertyPage.radioButtonRebuildVariableDescriptionActionDoNothing.IsChecked.Value)
                {
                    RebuildVariableDescriptionAction = RebuildVariableDescriptionActionEnum.DO_NOTHING;
                }
                if (UserDataManagerHelper.Instance.VariablesPropertyPage.radioButtonRebuildVariableDescriptionActionAskUser.IsChecked.Value)
                {
                    RebuildVariableDescriptionAction = RebuildVariableDescriptionActionEnum.ASK_USER;
                }
                if (UserDataManagerHelper.Instance.VariablesPropertyPage.radioButtonRebuildVariableDescriptionActionAutoReload.IsChecked.Value)
                {
                    RebuildVariableDescriptionAction = RebuildVariableDescriptionActionEnum.RELOAD_VARIABLE_DESCRIPTION;
                }
                RebuildVariableDescriptionAction_DownloadApplication = System.Convert.ToBoolean(UserDataManagerHelper.Instance.VariablesPropertyPage.checkBoxRebuildVariableDescriptionActionDownloadApplicationImage.IsChecked);
                RebuildVariableDescriptionAction_ForceOfflineMode = System.Convert.ToBoolean(UserDataManagerHelper.Instance.VariablesPropertyPage.checkBoxRebuildVariableDescriptionActionForceOfflineMode.IsChecked);

                // Cleared after saving, so calling SaveChanges again without a new edit does not
                // reread the page.
                IsModified = false;
            }
        }

        /// <summary>
        /// Shows the help page of the variables options.
        /// </summary>
        public void ShowHelp()
        {
            // The help topic is shown only when a help manager service is registered. Otherwise
            // the call does nothing.
            torneTec.Common.HelpAccess.IHelpManager helpManager = ServiceAccess.GetService<torneTec.Common.HelpAccess.IHelpManager>();
            if (helpManager != null)
            {
                helpManager.DisplayHelp(String.Empty, 5054, torneTec.Common.HelpAccess.HelpCommands.HH_DISPLAY_TOPIC, 0);
            }
        }

        /// <summary>
        /// Returns the Title of the PropertyPage.
        /// </summary>
        public string Title
        {
            get { return torneTec.VariablesManagementLibrary.Properties.Resources.VariablesPropertyPageName; }
        }

        /// <summary>
        /// Valides the Settings and returns true if valid.
        /// </summary>
        /// <returns></returns>
        public bool Validate()
        {
            // No setting is checked, so the options page always accepts its values.
            return true;
        }

        /// <summary>
        /// Converts the value to true if it equals the parameter, otherwise to false.
        /// </summary>
        /// <param name="value">object value.</param>
        /// <param name="targetType">object type</param>
        /// <param name="parameter">object parameter.</param>
        /// <param name="culture">culture object.</param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Uses object equality, so the types must match as well as the values. For example,
            // boxed 2 with parameter 2 gives true, but boxed 2 with the string "2" gives false.
            return value.Equals(parameter);
        }

        /// <summary>
        /// Converts the value back from true/false:
        /// true returns the parameter, false returns an unset value.
        /// </summary>
        /// <param name="value">object value.</param>
        /// <param name="targetType">object type</param>
        /// <param name="parameter">object parameter.</param>
        /// <param name="culture">culture object.</param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // UnsetValue tells WPF binding not to update the source, so unchecking leaves the
            // bound value as it is. Checking writes the parameter back as the new value.
            if (value.Equals(false))
            {
                return DependencyProperty.UnsetValue;
            }
            else
            {
                return parameter;
            }
        }

        #endregion

        #region VariablesManagementDataHelper members
        /// <summary>
        /// Looks for the first browser filter expression named "Combined Filter" and writes nothing
        /// if none exists. The found expression is binary-serialized and turned into hex:
        /// BitConverter.ToString gives "0A-FF-01", and removing the dashes leaves "0AFF01", two
        /// characters per byte.
        /// </summary>
        public void SerializeCombinedFilter(SectionTreeStorage sectionTreeStorageProperties)
        {
            torneTec.Common.VariableServicesInterfaces.IVsVariableServicesManager variableServicesManager = ServiceAccess.GetService<torneTec.Common.VariableServicesInterfaces.IVsVariableServicesManager>();
            IVsFilterExpression filterExpression = null;
            foreach (IVsVariableFilterExpression viewFilterExpr in variableServicesManager.VariablesManagement.VariableBrowser.FilterManager.FilterExpressions)
            {
                if (viewFilterExpr.FilterExpression.Name == "Combined Filter")
                {
                    filterExpression = viewFilterExpr.FilterExpression;
                    break;
                }
            }
            if (filterExpression != null)
            {
                MemoryStream ms = new MemoryStream();
                BinaryFormatter bf = new BinaryFormatter();
                bf.Serialize(ms, filterExpression);
                String byteStr = BitConverter.ToString(ms.GetBuffer());
                byteStr = byteStr.Replace("-", string.Empty);
                sectionTreeStorageProperties["VariableSelectionControl::Options::CombinedFilter"] = byteStr;
            }
        }
        
        /// <summary>
        /// Reverses SerializeCombinedFilter. An empty stored string leaves the current filter as it
        /// is, and a filter is restored only into an existing expression named "Combined Filter",
        /// never into a new one.
        /// </summary>
        public void DeserializeCombinedFilter(SectionTreeStorage sectionTreeStorageProperties)
        {
            string byteStr = sectionTreeStorageProperties.FindValue("VariableSelectionControl::Options::CombinedFilter").ToString();
            if ((byteStr != null) && (!String.IsNullOrEmpty(byteStr)))
            {
                IVsVariableFilterExpression viewFilterExpression = null;
                torneTec.Common.VariableServicesInterfaces.IVsVariableServicesManager variableServicesManager = ServiceAccess.GetService<torneTec.Common.VariableServicesInterfaces.IVsVariableServicesManager>();
                foreach (IVsVariableFilterExpression viewFilterExpr in variableServicesManager.VariablesManagement.VariableBrowser.FilterManager.FilterExpressions)
                {
                    if (viewFilterExpr.FilterExpression.Name == "Combined Filter")
                    {
                        viewFilterExpression = viewFilterExpr;
                        break;
                    }
                }
                if (viewFilterExpression != null)
                {
                    MemoryStream ms = new MemoryStream();
                    BinaryFormatter bf = new BinaryFormatter();
                    // Every type named in the stored data goes through FilterExpressionBinder
                    // before it is created.
                    bf.Binder = new FilterExpressionBinder();
                    int length = byteStr.Length;
                    byte[] bytes = new byte[length / 2];
                    // Each pair of hex characters is parsed as one base-16 byte, so "0AFF01"
                    // (length 6) fills 3 bytes: 0x0A, 0xFF, 0x01. The string is expected to have
                    // the even length that SerializeCombinedFilter writes.
                    for (int i = 0; i < length; i += 2)
                    {
                        bytes[i / 2] = System.Convert.ToByte(byteStr.Substring(i, 2), 16);
                    }
                    ms.Write(bytes, 0, bytes.Length);
                    ms.Seek(0, SeekOrigin.Begin); // Reset the stream pointer to zero.
                    // The as-cast gives null when the result is not an IVsFilterExpression, and
                    // that null is then assigned as the filter.
                    viewFilterExpression.FilterExpression = bf.Deserialize(ms) as IVsFilterExpression;
                }
            }
        }

        /// <summary>
        /// Binds the types of a stored combined filter to filter expressions only, and refuses any other type.
        /// </summary>
        private class FilterExpressionBinder : SerializationBinder
        {
            /// <summary>
            /// Resolves the type from "typeName, assemblyName". It throws SerializationException
            /// with the type name when the type cannot be found or does not implement
            /// IVsFilterExpression, which stops bf.Deserialize.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = Type.GetType(typeName + ", " + assemblyName);
                if ((type == null) || !typeof(IVsFilterExpression).IsAssignableFrom(type))
                {
                    throw new SerializationException(typeName);
                }
                return type;
            }
        }

        /// <summary>
        /// Gathers the options of the database-update converters from the shared VarDescHelper
        /// converter manager and shows them as property pages owned by the given window handle.
        /// Options are fetched for every converter, but only the database-update ones are added.
        /// The helper is disposed after Show returns.
        /// </summary>
        public void OnButtonImportConverterOptions(IntPtr owner)
        {
            VariableDesk.OlePropertyPageHelper ppHelper = new VariableDesk.OlePropertyPageHelper();
            foreach (IVDConverterInformation converter in (IVDConverterInformations)
                     VarDescHelper.Instance.ConverterManager.ConverterInformations)
            {
                String converterExtensionWithpoint = "." + converter.FileExtension;
                IVDImportExportOptions options = VarDescHelper.Instance.ConverterManager.GetConverterOptions
                    (converterExtensionWithpoint, converter.Type, "");
                if (converter.Type == CMParserTypeConstants.CMPT_VD_DATABASE_UPDATE)
                {
                    ppHelper.Add(options);
                }
            }
            ppHelper.Show(owner);
            ppHelper.Dispose();
        }
        #endregion
        
        #region IVariablesManagementProperties members

        /// <summary>
        /// Gets a value that indicates if the properties data has been modified and must be saved in the ChangeArea.
        /// <br>This property implements the IVariablesManagementProperties interface.</br>
        /// </summary>
        /// <returns></returns>
        public bool IsModified 
        { 
            // Only this class changes the flag: FireValueChanged sets it, and SaveChanges and
            // OnClosing clear it.
            get
            {
                return isModified;
            }
            protected set
            {
                isModified = value;
            }
        }
        
        /// <summary>
        /// Called everytime the propertybag is changed.
        /// </summary>
        public event EventHandler ModifiedChanged;

        /// <summary>
        /// Fires the value changed event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void FireValueChanged(object sender, RoutedEventArgs e)
        {
            // The flag is set before the event is raised, so handlers already see IsModified as
            // true. No event is raised when the flag is cleared again.
            IsModified = true;
            if (ModifiedChanged != null)
            {
                ModifiedChanged(sender, e);
            }
        }

        #endregion

        #region fields
        //Properties
        private bool operationButtons;
        /// <summary>
        /// Backing fields for the flags whose setters update the variable selection control.
        /// </summary>
        private bool displaySubsystemsFirst;
        private bool collectVariablesFromSubgroups;

        /// <summary>
        /// True between an edit on the options page and the next SaveChanges or OnClosing.
        /// </summary>
        private bool isModified;
        #endregion
    }
}
