using System;
using System.Collections.Generic;

using torneTec.Common.UserData;
using torneTec.Common.Types.Serialization;
using torneTec.Common.Serialization;
using System.Runtime.InteropServices;

namespace torneTec.VariablesManagementLibrary.Helpers
{
    /// <summary>
    /// Raster user data
    /// </summary>
    [ComVisible(true)]
    public class RasterUserData : IDSUserDataInternal
    {
        #region Stream Constants
        /// <summary>
        /// VariablesManagement stream section
        /// </summary>
        public const string SectionVariablesManagement = "VariablesManagement";

        /// <summary>
        /// Raster stram section
        /// </summary>
        public const string SectionRaster = "Raster";

        /// <summary>
        /// RasterType stram section
        /// </summary>
        public const string SectionRasterType = "RasterType";

        /// <summary>
        /// SamplingPeriod stram section
        /// </summary>
        public const string SectionRasterSamplingPeriod = "SamplingPeriod";
        #endregion

        #region Variables
        private UserSettingsLevel level = UserSettingsLevel.User;
        /// <summary>
        /// The key is the raster type. The inner map is ordered by ascending sampling period and
        /// maps each period to its raster section name, so one type cannot hold two rasters with
        /// the same period.
        /// </summary>
        Dictionary<int, SortedDictionary<double, string>> listRastersGroup = new Dictionary<int, SortedDictionary<double, string>>();
        private IDSUserDataInternal parent;
        #endregion

        #region Properties
        /// <summary>
        /// Raster list contains RasterType(1, 2), Raster Sampling Time , 
        /// Raster name (throughout the applcation, the raster name is stored as Rate_SamplingPeriod. Cannot create group that have same raster name.
        /// eg. Rate_0.02, Rate_0.01)
        /// </summary>
        public Dictionary<int, SortedDictionary<double, string>> ListRastersGroup
        {
            get
            {
                // The live dictionary is returned, not a copy. Callers that change it change this
                // object's data.
                return listRastersGroup;
            }
        }
        #endregion

        #region Main Functions
        /// <summary>
        /// To Deserialize the stream file
        /// </summary>
        /// <param name="stream"></param>
        public void Deserialize(IDSSerialize stream)
        {
            SectionTreeStorage sectionTree = new SectionTreeStorage(SectionVariablesManagement);
            sectionTree.Deserialize(stream);

            // A stream without the Raster section leaves the list unchanged.
            SectionTreeStorage rasterSectionTree = sectionTree.FindSection(SectionRaster);

            if (rasterSectionTree != null)
            {
                foreach (SectionTreeStorage item in rasterSectionTree.SubSections)
                {
                    // A null type value converts to 0, and a non-numeric one throws.
                    int rasterType = Convert.ToInt32(item.FindValue(SectionRasterType));
                    SortedDictionary<double, string> rasterGroup = new SortedDictionary<double, string>();
                    foreach (SectionTreeStorage childItem in item.SubSections)
                    {
                        double samplingTime = Convert.ToDouble(childItem.FindValue(SectionRasterSamplingPeriod));
                        // A repeated sampling period within one raster type throws
                        // ArgumentException.
                        rasterGroup.Add(samplingTime, childItem.SectionName);
                    }
                    // Groups are added to whatever the list already holds. A raster type that is
                    // already present throws ArgumentException.
                    listRastersGroup.Add(rasterType, rasterGroup);
                }
            }
        }

        /// <summary>
        /// Level property of Raster
        /// </summary>
        public UserSettingsLevel Level
        {
            get
            {
                return level;
            }
            set
            {
                level = value;
            }
        }

        /// <summary>
        /// Parent property of Raster
        /// </summary>
        public IDSUserDataInternal Parent
        {
            get
            {
                return parent;
            }
            set
            {
                parent = value;
            }
        }

        /// <summary>
        /// To Serialize the stream
        /// </summary>
        /// <param name="stream"></param>
        public void Serialize(IDSSerialize stream)
        {

        }
        #endregion
    }
}
