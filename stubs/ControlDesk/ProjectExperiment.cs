// Stand-in for the host program (ControlDesk): the project manager and navigator interfaces
// (torneTec.ProjectExperimentInternalLib5) and their constants.
using System;
using System.Collections;
using System.Runtime.InteropServices;
using torneTec.Common.Types.Serialization;

namespace torneTec.ProjectExperimentInternalLib5
{
    #region Constants

    public enum UpdateReason
    {
        Load = 1,
        Save = 2,
        SaveAs = 3,
        Close = 4,
        AddItem = 5,
        Activated = 6,
    }

    public enum TreeExpandOptions
    {
        TreeCollapse = 0,
        TreeExpand = 1,
        TreeExpandRecursive = 2,
    }

    public enum DsProjectExperimentTreeExpandOptionsConstant
    {
        dsProjectExperimentTreeExpandOptionsDefault = 1,
        dsProjectExperimentTreeExpandRecursive = 2,
    }

    /// <summary>Navigator item types.</summary>
    public static class NavigatorItemTypes
    {
        public const int Unknown = 0;
        public const int Iis = 11;
        public const int VariableDescription = 20;
        public const int File = 21;
        public const int Image = 22;
    }

    public enum ItemType
    {
        VDSVDescriptionDB = NavigatorItemTypes.Iis,
        VDSVDescriptions = NavigatorItemTypes.VariableDescription,
    }

    public enum DsProjectExperimentProjectItemTypeConstant
    {
        dsProjectExperimentVariableDescription = NavigatorItemTypes.VariableDescription,
        dsProjectExperimentFile = NavigatorItemTypes.File,
        dsProjectExperimentApplicationImage = NavigatorItemTypes.Image,
    }

    /// <summary>Item flags.</summary>
    public static class Iisflags
    {
        public const int Active = 0x10;
        public const int Assigned = 0x20;
        public const int Database = 0x40;
        public const int AttributesValid = 0x80;
        public const int SearchWritableLevelsDatabase = 0x8000;
    }

    public enum ItemFlags
    {
        VDS_IF_INVISIBLE = 0x1000,
        /// <summary>An item the storage manager keeps is a database item.</summary>
        VDS_IF_USESTORAGEMANAGER = Iisflags.Database,
        VDS_IF_USETEMPLATE = 0x4000,
    }

    public enum DsProjectExperimentTreeItemFlagsConstant
    {
        dsProjectExperimentTvfxActive = Iisflags.Active,
        dsProjectExperimentTvfxIsLinkItem = 0x100000,
        dsProjectExperimentTvfxOriginalItem = 0x200000,
    }

    public static class JGridConstants
    {
        public enum TreeItemFlags
        {
            TvfxAllowdeepcopy = 0x400000,
        }

        public enum ItemFlags
        {
            TiBoldtext = 0x800000,
        }
    }

    public enum DsComponentExtendedItemFlagConstant
    {
        dsComponentExtendedItemFlagMigrateToArchive = 0x2,
    }

    public enum DsGeneralScopeTypeConstant
    {
        dsGeneralScopeTypeProjectStatic = 1,
        dsGeneralScopeTypeExperiment = 2,
    }

    public enum DsProjectExperimentStoragePathSelectorConstant
    {
        dsProjectExperimentStoragePathAbsoluteProject = 1,
    }

    public enum StoragePathOptions
    {
        SubstVarPath = 2,
    }

    /// <summary>Which items a search visits: the item's children, or its whole subtree.</summary>
    public static class DepType
    {
        public const int Static = 0x4;
        public const int Dynamic = 0x8;
        public const int Child = 0x10;
        public const int Parent = 0x20;
        public const int Attributes = 0x40;
        public const int Recursive = 0x2000000;
    }

    public enum FindItemMask
    {
        VDS_FIM_ITEMTYPE = 0x100,
        VDS_FIM_DISPLAYNAME = 0x200,
        VDS_FIM_COMPONENTNAME = 0x400,
    }

    public static class CriteriumFlags
    {
        public const int Instanceof = 0x1;
    }

    #endregion

    #region Interfaces

    public interface IDSNavigatorItem
    {
        int Type { get; set; }
        string Name { get; set; }
        string DisplayName { get; set; }
        string ComponentName { get; set; }
        int Flags { get; set; }
        int Modified { get; set; }
        object UserDataUnknown { get; set; }
        IDSNavigatorItem Parent { get; }
    }

    public interface IDSNavigatorItems : IEnumerable
    {
        int Count { get; }
        IDSNavigatorItem Item(int index);
    }

    public interface IDSNavigatorItem6 : IDSNavigatorItem
    {
        int Icon { get; set; }
        int Scope { get; set; }
        string StoragePath { get; set; }
        int TextMode { get; set; }
        int ExtendedFlags { get; set; }
        int LinkedFlagsMask { get; set; }
        int DependencyOrderPosition { get; set; }
        string Targets { get; set; }
        int Activated { get; }
        IDSNavigatorItem LinkedItem { get; set; }
        IDSNavigatorItems LinkItems { get; }
        IDSNavigatorItem6 RootItem { get; }
        int DependentItemsCount { get; }
        IDSNavigatorItem GetDependentItem(int index);
        IDSNavigatorItems GetItems(IDSNavigatorItem template, int mask, int criteria);
        IDSNavigatorItem GetNextItem(IDSNavigatorItem template, int mask, int criteria);
        void Expand(TreeExpandOptions options);
        void AppendInfoText(string text);
    }

    public interface IDSExperiment
    {
        string Name { get; }
        void AddItem(IDSNavigatorItem item, IDSNavigatorItem parent);
        void RemoveItem(IDSNavigatorItem item);
        IDSNavigatorItem GetItem(IDSNavigatorItem template, int mask, int criteria);
        string GetStoragePath(string componentName, string subPath, int options);
    }

    public interface IDSProject
    {
        string Name { get; }
        IDSExperiment GetActiveExperiment();
        void AddItem(IDSNavigatorItem item, IDSNavigatorItem parent);
        IDSNavigatorItem GetItem(IDSNavigatorItem template, int mask, int criteria);
        IDSNavigatorItem GetRootItem(string rootName, string subName);
        string GetStoragePath(string componentName, string subPath, int options);
    }

    public interface IDSProject5 : IDSProject
    {
    }

    public interface IDSProjectManager
    {
        IDSNavigatorItem NewItem();
    }

    public interface IDSProjectManager5 : IDSProjectManager
    {
        IDSProject GetActiveProject();
    }

    public delegate void IDSProjectManagerEvents_OnProjectUpdatingEventHandler(IDSProject project, UpdateReason reason);
    public delegate void IDSProjectManagerEvents_OnProjectUpdatedEventHandler(IDSProject project, UpdateReason reason);
    public delegate void IDSProjectManagerEvents_OnExperimentUpdatingEventHandler(IDSExperiment experiment, UpdateReason reason);
    public delegate void IDSProjectManagerEvents_OnExperimentUpdatedEventHandler(IDSExperiment experiment, UpdateReason reason);

    /// <summary>The project manager's events.</summary>
    public interface IDSProjectManagerEvents_Event
    {
        event IDSProjectManagerEvents_OnProjectUpdatingEventHandler OnProjectUpdating;
        event IDSProjectManagerEvents_OnProjectUpdatedEventHandler OnProjectUpdated;
        event IDSProjectManagerEvents_OnExperimentUpdatingEventHandler OnExperimentUpdating;
        event IDSProjectManagerEvents_OnExperimentUpdatedEventHandler OnExperimentUpdated;
    }

    [Guid("5B4E2A31-6C1F-4C43-9E55-1D4F0A9E7B01")]
    public interface IDSNavigatorItemEvents
    {
        void ItemChanged(IDSNavigatorItem item, string property);
        int ItemChanging(IDSNavigatorItem item, string property);
        void ItemClicked(IDSNavigatorItem item, int firstSelection);
        void ItemExpanded(IDSNavigatorItem item, TreeExpandOptions expandAction);
        void ItemSelected(IDSNavigatorItem item, int selectedCount);
    }

    public interface IDSNavigatorItemEvents3 : IDSNavigatorItemEvents
    {
        int ItemVisibilityChanging(IDSNavigatorItem item, int visible);
        void ItemVisible(IDSNavigatorItem item, int visible);
    }

    [Guid("5B4E2A31-6C1F-4C43-9E55-1D4F0A9E7B02")]
    public interface IDSLegacyFileImportEvents
    {
        void ReadLegacyExperimentInformation(IDSSerialize stream);
    }

    #endregion
}
