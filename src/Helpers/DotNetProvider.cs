/*
 * Serves as the COM-visible entry point that hands out automation wrappers and the user-data
 * properties object, and connects the library to its peer components. ConnectToOtherComponents
 * loads the native selection-control library, registers two user-data types, and subscribes to
 * global state and legacy import events. RemoveComponentConnections undoes this and then drops
 * cached helper state, so the two calls are meant to bracket the component's lifetime.
 */
using torneTec.Common.BasicVarDesc;
using torneTec.Common.UserData;
using torneTec.VariablesManagementLibrary.Automation;
using System.Runtime.InteropServices;

namespace torneTec.VariablesManagementLibrary.Helpers
{
    /// <summary>
    /// This class is used to create XaVariables type Variables.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class DotNetProvider : IDotNetProvider
    {
        #region Public Methods

        public object GetIXaVariables(IVDVariables variables)
        {
            // Each call creates a fresh wrapper around the given collection; nothing is cached.
            return new XaVariables(variables);
        }

        public object GetVariablesManagementProperties()
        {
            return UserDataManagerHelper.Instance.VariablesManagementProperties;
        }

        /// <summary>
        /// This method add Simulink raster from user data storage.
        /// </summary>
        /// <param name="variableDescription">The variable description.</param>
        public void AddRasterFromUserData(IVDVariableDescription variableDescription)
        {
            VariablesManagementHelper.Instance.AddUserDataRasters(variableDescription);
        }

        public void ConnectToOtherComponents()
        {
            // The native library has to load first; if neither DLL can be loaded this throws
            // Win32Exception, and none of the registrations below take place.
            VariableSelectionControlHelper.Initialize();
            UserDataManagerHelper.Instance.Register(UserSettingsLevel.UserSettingsLevelUser, typeof(Helpers.RasterUserData).GUID);
            UserDataManagerHelper.Instance.Register(UserSettingsLevel.UserSettingsLevelUser, typeof(VariablesManagementProperties).GUID);
            GlobalStateManagerHelper.Instance.Advise();
            ProjectExperimentHelper.Instance.AdviseLegacyFileImportEvents();
        }

        public void RemoveComponentConnections()
        {
            // Released in roughly the reverse order of ConnectToOtherComponents, so event sources
            // are detached before the native library is freed and the cached helpers are dropped.
            ProjectExperimentHelper.Instance.UnAdviseLegacyFileImportEvents();
            UserDataManagerHelper.Instance.Terminate();
            GlobalStateManagerHelper.Instance.Terminate();
            VariableSelectionControlHelper.Terminate();
            VariablesManagementHelper.Instance.Terminate();
            VarDescHelper.Terminate();
        }

        public void AddIconIndex(string icon,int index)
        {
            ProjectExperimentHelper.Instance.AddIconIndex(icon,index);
        }
        #endregion Public Methods
    }
}
