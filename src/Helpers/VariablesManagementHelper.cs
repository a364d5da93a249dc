using torneTec.Common.VariableServices;
using torneTec.Common.BasicVarDesc;
using torneTec.VariablesManagementLibrary.VariableServices;
using System;
using torneTec.Common.Types.Utilities;
using torneTec.Common.VariableServicesInterfaces;
namespace torneTec.VariablesManagementLibrary.Helpers
{
    /// <summary>
    /// This class is responsible for the Variables Management component APIs implementation.
    /// </summary>
    internal class VariablesManagementHelper
    {
        #region Public Constants

        /// <summary>
        /// DatabaseFileExtension includes the leading dot, so it can be appended directly to a file
        /// name.
        /// </summary>
        public const string VariablesManagementApplicationName = "VariablesManagement";

        public const string DatabaseFileExtension = ".vdb";

        public const string Backslash = "\\";

        #endregion Public Constants

        #region Private Fields

        /// <summary>
        /// Created on first Instance access. Terminate clears it, so the next access builds a fresh
        /// helper.
        /// </summary>
        private static VariablesManagementHelper variablesManagementHelper;

        private VmVsVariableServicesManager variableServicesManager;

        #endregion Private Fields

        #region Public Properties

        public static VariablesManagementHelper Instance
        {
            get
            {
                if (variablesManagementHelper == null)
                {
                    variablesManagementHelper = new VariablesManagementHelper();
                }

                return variablesManagementHelper;
            }
        }

        #endregion Public Properties

        #region Public Methods

        public void Terminate()
        {
            variableServicesManager = null;
            variablesManagementHelper = null;
        }

        #endregion Public Methods

        #region Internal Properties

        public VmVsVariableServicesManager VariableServicesManager
        {
            get
            {
                if (variableServicesManager == null)
                {
                    // If the registered service is not a VmVsVariableServicesManager, the cast
                    // yields null. That null is not cached, so the lookup repeats on the next
                    // access.
                    variableServicesManager = ServiceAccess.GetService<IVsVariableServicesManager>() as VmVsVariableServicesManager;
                }

                return variableServicesManager;
            }
        }

        /// <summary>
        /// This property provide access to the VsVariablesManagement object
        /// </summary>
        public VmVsVariablesManagement VariablesManagement
        {
            get
            {
                // A null VariableServicesManager makes this access throw NullReferenceException.
                return VariableServicesManager.VariablesManagement as VmVsVariablesManagement;
            }
        }

        /// <summary>
        /// This property provide access to the VsVariableDescriptionsEx object
        /// </summary>
        public VmVsVariableDescriptionsEx VariableDescriptions
        {
            get
            {
                return VariablesManagement.VariableDescriptions as VmVsVariableDescriptionsEx;
            }
        }

        #endregion Internal Properties

        #region Raster Methods

        public void AddUserDataRasters(IVDVariableDescription vdVariableDescription)
        {
            var usermanager = UserDataManagerHelper.Instance.UserDataManager;
            var rasterInfos = vdVariableDescription.RasterInfos;
            // If the stored user data object is not a RasterUserData, the cast yields null and the
            // next line throws.
            RasterUserData rasterUserData = UserDataManagerHelper.Instance.GetUserDataObject(typeof(RasterUserData).GUID) as RasterUserData;
            var rasterGroups = rasterUserData.ListRastersGroup;
            foreach (var rasterGroup in rasterGroups)
            {
                // The group key is the raster type. Within each group, rasters are numbered from
                // 1, so IDs restart per type: groups of 3 and 2 rasters get IDs 1,2,3 and 1,2.
                VDRasterTypeConstants rasterType = (VDRasterTypeConstants)rasterGroup.Key;
                int count = 1;
                foreach (var raster in rasterGroup.Value)
                {
                    // Each raster entry maps the rate value (key) to its display name (value).
                    double rateValue = raster.Key;
                    string rateName = raster.Value;

                    RasterInfo rasterInfo = new RasterInfoClass();
                    rasterInfo.Name = rateName;
                    rasterInfo.UnitType = VDUnitTypeConstants.vduUnitRate;
                    rasterInfo.Description = "VM Generated temporary raster";
                    rasterInfo.RasterID = count;
                    rasterInfo.RasterType = rasterType;
                    rasterInfo.Rate = rateValue;
                    // Convert.ToInt32(true) is 1, which marks the raster as temporary.
                    rasterInfo.Temporary = Convert.ToInt32(true);
                    // The instance returned by Add replaces the local, which is then rebuilt on
                    // the next iteration.
                    rasterInfo = rasterInfos.Add(rasterInfo);
                    count++;
                }
            }
        }
        #endregion Raster Methods
    }

    /// <summary>
    /// Represents the Service exception for Variable Management operations.
    /// </summary>
    [global::System.Serializable]
    public class ServiceException : global::System.Exception
    {
        /// <summary>
        /// Initializes a new instance of the ServiceException class.
        /// </summary>
        public ServiceException() { }

        /// <summary>
        /// Initializes a new instance of the ServiceException class.
        /// </summary>
        /// <param name="message">The message of exception</param>
        public ServiceException(string message) : base(message) { }

        /// <summary>
        /// Initializes a new instance of the ServiceException class.
        /// </summary>
        /// <param name="message">The message of exception</param>
        /// <param name="inner">The inner exception message</param>
        public ServiceException(string message, global::System.Exception inner)
            : base(message, inner)
        { }

        /// <summary>
        /// Initializes a new instance of the ServiceException class.
        /// </summary>
        /// <param name="info">The serialization info object that holds the serialized object data</param>
        /// <param name="context">The streaming context that contains contextual information about the source or destination</param>
        protected ServiceException(
          global::System.Runtime.Serialization.SerializationInfo info,
          global::System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        { }
    }
}
