using System;
using System.Collections.Generic;
using torneTec.Common.UserData;
using torneTec.Common.Types.Utilities;
using torneTec.Common.OptionsPages;

namespace torneTec.VariablesManagementLibrary.Helpers
{
    /// <summary>
    /// Helper class for the user data manager.
    /// </summary>
    internal class UserDataManagerHelper
    {
        private static UserDataManagerHelper userDataManagerHelper;
        private IDSUserDataManager userDataManager;
        private Dictionary<Guid, IDSUserDataInternal> dictionaryUserData = new Dictionary<Guid, IDSUserDataInternal>();

        public static UserDataManagerHelper Instance
        {
            get
            {
                if (userDataManagerHelper == null)
                {
                    userDataManagerHelper = new UserDataManagerHelper();
                }
                return userDataManagerHelper;
            }
        }

        /// <summary>
        /// Returns a reference to the portal's user data manager object.
        /// </summary>
        public IDSUserDataManager UserDataManager
        {
            get
            {
                // The first access also subscribes to options page requests, so the page handler
                // is attached only once per helper instance.
                if (userDataManager == null)
                {
                    userDataManager = ServiceAccess.GetService<IDSUserDataManager>();
                    IOptionsPageRequest optionsPageRequest = ServiceAccess.GetService<IOptionsPageRequest>();
                    optionsPageRequest.PageRequested += optionsPageRequest_PageRequested;
                }
                return userDataManager;
            }
        }

        public void optionsPageRequest_PageRequested(object sender, torneTec.Common.OptionsPages.PageRequestedEventArgs e)
        {
            // Each request builds a new page bound to the registered properties object. That
            // object is null if VariablesManagementProperties was never registered.
            VariablesPropertyPage = new VariablesPropertyPage();
            VariablesPropertyPage.DataContext = VariablesManagementProperties;
            e.AddPage(VariablesManagementProperties, VariablesPropertyPage);
        }

        public void Terminate()
        {
            VariablesPropertyPage = null;
            // Only an existing singleton unsubscribes and clears its cache. Afterwards, Instance
            // creates a new helper.
            if (userDataManagerHelper != null)
            {
                IOptionsPageRequest optionsPageRequest = ServiceAccess.GetService<IOptionsPageRequest>();
                optionsPageRequest.PageRequested -= optionsPageRequest_PageRequested;
                dictionaryUserData.Clear();
                userDataManager = null;
                userDataManagerHelper = null;
            }
        }

        public VariablesPropertyPage VariablesPropertyPage { get; set; }
        /// <summary>
        /// Returns the name of the current user.
        /// </summary>
        /// <returns>The user name</returns>
        public string GetUser()
        {
            // Reads the field directly, so UserDataManager must have been accessed beforehand.
            string user = userDataManager.User;
            // An empty user name or "default", compared case-insensitively, falls back to the
            // operating system login name.
            if (string.IsNullOrEmpty(user) || (string.Compare(user, "default", true) == 0))
            {
                user = Environment.UserName;
            }
            return user;
        }

        /// <summary>
        /// Registers a given user data class with the portal.
        /// </summary>
        /// <param name="userSettingsLevel">The level at which the user data should be stored</param>
        /// <param name="clsidUserDataObject">The CLSID of the user data object</param>
        /// <returns>The user data object reference</returns>
        public IDSUserDataInternal Register(UserSettingsLevel userSettingsLevel, Guid clsidUserDataObject)
        {
            IDSUserDataInternal userData = UserDataManager.RegisterUserData((int)userSettingsLevel, clsidUserDataObject.ToString());
            // Null results are not cached.
            if (userData != null)
            {
                // Dictionary.Add throws when the same CLSID is registered twice.
                dictionaryUserData.Add(clsidUserDataObject, userData);
            }
            return userData;
        }

        /// <summary>
        /// Returns the user data object reference for a given user data object.
        /// </summary>
        /// <param name="clsidUserDataObject">The CLSID of the user data object</param>
        /// <returns>The user data object reference</returns>
        public IDSUserDataInternal GetUserDataObject(Guid clsidUserDataObject)
        {
            IDSUserDataInternal userData = null;
            // Yields null when the CLSID was never registered.
            dictionaryUserData.TryGetValue(clsidUserDataObject, out userData);
            return userData;
        }

        /// <summary>
        /// Returns the user data object of type VariablesManagementProperties.
        /// </summary>
        /// <returns>The user data object reference</returns>
        public VariablesManagementProperties VariablesManagementProperties
        {
            get
            {
                // Keyed by the type's GUID, so that GUID must equal the CLSID passed to Register.
                return Instance.GetUserDataObject(typeof(VariablesManagementProperties).GUID) as VariablesManagementProperties;
            }
        }

        /// <summary>
        /// Returns the user data object of type RasterUserData.
        /// </summary>
        /// <returns>The user data object reference</returns>
        public RasterUserData RasterUserData
        {
            get
            {
                return Instance.GetUserDataObject(typeof(RasterUserData).GUID) as RasterUserData;
            }
        }
    }
}
