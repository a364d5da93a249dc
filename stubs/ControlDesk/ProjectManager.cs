// Stand-in for the host program (ControlDesk): its project manager and navigator
// (torneTec.ProjectExperimentInternalLib5): projects, experiments and items in one tree,
// template searches, link items, storage paths under a real folder, events and connection points.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;
using torneTec.Common.BasicVarDesc;

namespace torneTec.ProjectExperimentInternalLib5
{
    /// <summary>
    /// A list of navigator items.
    /// </summary>
    public class NavigatorItems : List<IDSNavigatorItem>, IDSNavigatorItems
    {
        /// <summary>
        /// Builds an in-memory project tree with parent links, template searches, per-item
        /// connection points, and storage folders that are created on disk.
        /// </summary>
        public NavigatorItems(IEnumerable<IDSNavigatorItem> items)
            : base(items)
        {
        }

        public IDSNavigatorItem Item(int index)
        {
            return this[index];
        }
    }

    /// <summary>
    /// The sinks advised at one connection point.
    /// </summary>
    public class ConnectionPoint : IConnectionPoint
    {
        private readonly Dictionary<int, object> sinks = new Dictionary<int, object>();
        private readonly Guid interfaceId;
        private int nextCookie = 1;

        public ConnectionPoint(Guid interfaceId)
        {
            this.interfaceId = interfaceId;
        }

        public IEnumerable<object> Sinks
        {
            get { return sinks.Values; }
        }

        public void Advise(object pUnkSink, out int pdwCookie)
        {
            pdwCookie = nextCookie++;
            sinks.Add(pdwCookie, pUnkSink);
        }

        /// <summary>
        /// An unknown cookie is silently ignored here, whereas a COM connection point answers
        /// Unadvise with CONNECT_E_NOCONNECTION, which .NET raises as a COMException.
        /// </summary>
        public void Unadvise(int dwCookie)
        {
            sinks.Remove(dwCookie);
        }

        public void GetConnectionInterface(out Guid pIID)
        {
            pIID = interfaceId;
        }

        public void GetConnectionPointContainer(out IConnectionPointContainer ppCPC)
        {
            // Throws here, whereas a COM connection point returns the container that it belongs
            // to.
            throw new NotSupportedException();
        }

        public void EnumConnections(out IEnumConnections ppEnum)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Connection points by event interface.
    /// </summary>
    public class ConnectionPoints : IConnectionPointContainer
    {
        private readonly Dictionary<Guid, ConnectionPoint> points = new Dictionary<Guid, ConnectionPoint>();

        public IEnumerable<T> Sinks<T>()
        {
            ConnectionPoint point;
            return points.TryGetValue(typeof(T).GUID, out point) ? point.Sinks.OfType<T>() : Enumerable.Empty<T>();
        }

        public void FindConnectionPoint(ref Guid riid, out IConnectionPoint ppCP)
        {
            ConnectionPoint point;
            // Any interface ID gets a new, empty connection point here, whereas a COM container
            // without that event interface answers CONNECT_E_NOCONNECTION.
            if (!points.TryGetValue(riid, out point))
            {
                point = new ConnectionPoint(riid);
                points.Add(riid, point);
            }
            ppCP = point;
        }

        public void EnumConnectionPoints(out IEnumConnectionPoints ppEnum)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// An item of the navigator tree; a template when it is not in the tree.
    /// </summary>
    public class NavigatorItem : IDSNavigatorItem6, IVDUserData, IConnectionPointContainer
    {
        private readonly List<NavigatorItem> children = new List<NavigatorItem>();
        private readonly List<NavigatorItem> linkItems = new List<NavigatorItem>();
        private readonly HashSet<string> setFields = new HashSet<string>();
        private readonly ConnectionPoints connectionPoints = new ConnectionPoints();
        private int type;
        private string name;
        private string displayName;
        private string componentName;
        private int flags;
        private int modified;
        private object userData;
        private NavigatorItem linkedItem;

        public NavigatorItem(ProjectManager projectManager)
        {
            ProjectManager = projectManager;
        }

        public ProjectManager ProjectManager { get; private set; }

        public ConnectionPoints Events
        {
            get { return connectionPoints; }
        }

        private T Linked<T>(string field, T own, Func<NavigatorItem, T> ofLinked)
        {
            return (!setFields.Contains(field) && linkedItem != null) ? ofLinked(linkedItem) : own;
        }

        private void Set(string field)
        {
            setFields.Add(field);
        }

        public int Type
        {
            get { return Linked("Type", type, l => l.Type); }
            set { type = value; Set("Type"); }
        }

        /// <summary>The name; kept relative to the storage path, as the host's storage manager does.</summary>
        public string Name
        {
            get
            {
                string own = name;
                if (own != null && !string.IsNullOrEmpty(StoragePath)
                    && own.StartsWith(StoragePath, StringComparison.OrdinalIgnoreCase)
                    && own.Length > StoragePath.Length + 1 && (own[StoragePath.Length] == '\\' || own[StoragePath.Length] == '/'))
                {
                    own = own.Substring(StoragePath.Length + 1);
                }
                return Linked("Name", own, l => l.Name);
            }
            set { name = value; Set("Name"); }
        }

        public string DisplayName
        {
            get { return Linked("DisplayName", displayName, l => l.DisplayName); }
            set { displayName = value; Set("DisplayName"); }
        }

        public string ComponentName
        {
            get { return Linked("ComponentName", componentName, l => l.ComponentName); }
            set { componentName = value; Set("ComponentName"); }
        }

        /// <summary>The flags; a link item also shows the linked item's flags of its mask.</summary>
        public int Flags
        {
            get { return linkedItem == null ? flags : flags | (linkedItem.Flags & LinkedFlagsMask); }
            set { flags = value; Set("Flags"); }
        }

        public int Modified
        {
            get { return modified; }
            set { modified = value; Set("Modified"); }
        }

        /// <summary>The data object; an item of a group description gets an item for each sub-description.</summary>
        public object UserDataUnknown
        {
            get { return Linked("UserDataUnknown", userData, l => l.UserDataUnknown); }
            set
            {
                userData = value;
                Set("UserDataUnknown");
                IVDVariableDescriptionGroup group = value as IVDVariableDescriptionGroup;
                if (Parent != null && linkedItem == null && group != null
                    && group.Information.Type == VDVariableDescriptionTypeConstants.VDVariableDescriptionTypeGroup)
                {
                    foreach (IVDVariableDescription sub in group.VariableDescriptions)
                    {
                        if (!children.Any(c => c.DisplayName == sub.Information.Name))
                        {
                            NavigatorItem subItem = new NavigatorItem(ProjectManager)
                            {
                                ComponentName = ComponentName,
                                Type = Type,
                                Name = sub.Information.Name,
                                DisplayName = sub.Information.Name,
                                StoragePath = StoragePath,
                            };
                            AddChild(subItem);
                            subItem.UserDataUnknown = sub;
                        }
                    }
                }
            }
        }

        public IDSNavigatorItem Parent { get; private set; }
        public int Icon { get; set; }
        public int Scope { get; set; }
        public string StoragePath { get; set; }
        public int TextMode { get; set; }
        public int ExtendedFlags { get; set; }
        public int LinkedFlagsMask { get; set; }
        public int DependencyOrderPosition { get; set; }
        public string Targets { get; set; }
        public string InfoText { get; private set; } = string.Empty;
        public TreeExpandOptions Expanded { get; private set; }

        public int Activated
        {
            get { return (Flags & Iisflags.Active) != 0 ? 1 : 0; }
        }

        public IDSNavigatorItem LinkedItem
        {
            get { return linkedItem; }
            set
            {
                if (linkedItem != null)
                {
                    linkedItem.linkItems.Remove(this);
                }
                linkedItem = (NavigatorItem)value;
                if (linkedItem != null)
                {
                    linkedItem.linkItems.Add(this);
                }
            }
        }

        public IDSNavigatorItems LinkItems
        {
            get { return new NavigatorItems(linkItems.Where(l => l.Parent != null)); }
        }

        /// <summary>The item at the top of this item's branch, below the project or experiment.</summary>
        public IDSNavigatorItem6 RootItem
        {
            get
            {
                NavigatorItem item = this;
                while (item.Parent is NavigatorItem && !(item.Parent is IDSProject) && !(item.Parent is IDSExperiment))
                {
                    item = (NavigatorItem)item.Parent;
                }
                return item;
            }
        }

        public IList<NavigatorItem> Children
        {
            get { return children; }
        }

        public int DependentItemsCount
        {
            get { return children.Count; }
        }

        public IDSNavigatorItem GetDependentItem(int index)
        {
            return children[index];
        }

        public void AddChild(NavigatorItem item)
        {
            item.Parent = this;
            children.Add(item);
        }

        public void RemoveChild(NavigatorItem item)
        {
            children.Remove(item);
            item.Parent = null;
            item.LinkedItem = null;
        }

        /// <summary>
        /// The items below this one whose set template fields match: its children, or its whole
        /// subtree (breadth first) when the mask asks for recursive or dynamic dependencies.
        /// </summary>
        public IDSNavigatorItems GetItems(IDSNavigatorItem template, int mask, int criteria)
        {
            bool recursive = (mask & (DepType.Recursive | DepType.Dynamic)) != 0;
            List<IDSNavigatorItem> found = new List<IDSNavigatorItem>();
            Queue<NavigatorItem> queue = new Queue<NavigatorItem>(children);
            while (queue.Count > 0)
            {
                NavigatorItem item = queue.Dequeue();
                if (((NavigatorItem)template).Matches(item, criteria))
                {
                    found.Add(item);
                }
                if (recursive)
                {
                    item.children.ForEach(queue.Enqueue);
                }
            }
            return new NavigatorItems(found);
        }

        public IDSNavigatorItem GetNextItem(IDSNavigatorItem template, int mask, int criteria)
        {
            return GetItems(template, mask, criteria).Cast<IDSNavigatorItem>().FirstOrDefault();
        }

        public IDSNavigatorItem GetItem(IDSNavigatorItem template, int mask, int criteria)
        {
            return GetNextItem(template, mask, criteria);
        }

        private bool Matches(NavigatorItem item, int criteria)
        {
            int wantedFlags = flags & ~criteria;
            return (!setFields.Contains("Type") || item.Type == type)
                && (!setFields.Contains("ComponentName") || item.ComponentName == componentName)
                && (!setFields.Contains("Name") || string.Equals(item.Name, name, StringComparison.OrdinalIgnoreCase))
                && (!setFields.Contains("DisplayName") || item.DisplayName == displayName)
                && (!setFields.Contains("Flags") || (item.Flags & wantedFlags) == wantedFlags)
                && (!setFields.Contains("UserDataUnknown") || ReferenceEquals(item.UserDataUnknown, userData));
        }

        public void Expand(TreeExpandOptions options)
        {
            Expanded = options;
        }

        public void AppendInfoText(string text)
        {
            InfoText += text;
        }

        /// <summary>The user data of the item's data object.</summary>
        public IVDDataObjects DataObjects
        {
            get
            {
                IVDUserData data = userData as IVDUserData;
                return data != null ? data.DataObjects : new DataObjectsClass();
            }
        }

        public void FindConnectionPoint(ref Guid riid, out IConnectionPoint ppCP)
        {
            connectionPoints.FindConnectionPoint(ref riid, out ppCP);
        }

        public void EnumConnectionPoints(out IEnumConnectionPoints ppEnum)
        {
            connectionPoints.EnumConnectionPoints(out ppEnum);
        }
    }

    /// <summary>
    /// An experiment of the project.
    /// </summary>
    public class Experiment : NavigatorItem, IDSExperiment
    {
        public Experiment(ProjectManager projectManager, Project project, string name)
            : base(projectManager)
        {
            Project = project;
            Name = name;
            DisplayName = name;
        }

        public Project Project { get; private set; }

        public void AddItem(IDSNavigatorItem item, IDSNavigatorItem parent)
        {
            ((NavigatorItem)parent).AddChild((NavigatorItem)item);
        }

        public void RemoveItem(IDSNavigatorItem item)
        {
            ((NavigatorItem)item.Parent).RemoveChild((NavigatorItem)item);
        }

        public string GetStoragePath(string componentName, string subPath, int options)
        {
            return Project.StorageFolder(Path.Combine(Name, componentName), subPath);
        }
    }

    /// <summary>
    /// A project in a folder; its name gives its file name.
    /// </summary>
    public class Project : NavigatorItem, IDSProject5
    {
        private readonly Dictionary<string, NavigatorItem> rootItems = new Dictionary<string, NavigatorItem>();

        public Project(ProjectManager projectManager, string folder, string name)
            : base(projectManager)
        {
            Folder = folder;
            Name = name;
            DisplayName = name;
            Directory.CreateDirectory(folder);
        }

        public string Folder { get; private set; }

        public Experiment ActiveExperiment { get; set; }

        public IDSExperiment GetActiveExperiment()
        {
            return ActiveExperiment;
        }

        /// <summary>Adds an item below the project or experiment under the name that GetRootItem finds.</summary>
        public void AddRootItem(string rootName, NavigatorItem item, NavigatorItem parent)
        {
            parent.AddChild(item);
            rootItems[rootName] = item;
        }

        public void AddItem(IDSNavigatorItem item, IDSNavigatorItem parent)
        {
            ((NavigatorItem)parent).AddChild((NavigatorItem)item);
        }

        public IDSNavigatorItem GetRootItem(string rootName, string subName)
        {
            NavigatorItem item;
            rootItems.TryGetValue(rootName, out item);
            return item;
        }

        public string GetStoragePath(string componentName, string subPath, int options)
        {
            return StorageFolder(componentName, subPath);
        }

        /// <summary>A real folder under the project's folder.</summary>
        public string StorageFolder(string componentName, string subPath)
        {
            string path = Path.Combine(Folder, componentName, subPath ?? string.Empty);
            Directory.CreateDirectory(path);
            return path.TrimEnd(Path.DirectorySeparatorChar);
        }
    }

    /// <summary>
    /// The project manager: the active project, new items, events and connection points.
    /// </summary>
    public class ProjectManager : ConnectionPoints, IDSProjectManager5, IDSProjectManagerEvents_Event
    {
        public event IDSProjectManagerEvents_OnProjectUpdatingEventHandler OnProjectUpdating;
        public event IDSProjectManagerEvents_OnProjectUpdatedEventHandler OnProjectUpdated;
        public event IDSProjectManagerEvents_OnExperimentUpdatingEventHandler OnExperimentUpdating;
        public event IDSProjectManagerEvents_OnExperimentUpdatedEventHandler OnExperimentUpdated;

        public Project ActiveProject { get; set; }

        public IDSNavigatorItem NewItem()
        {
            return new NavigatorItem(this);
        }

        public IDSProject GetActiveProject()
        {
            return ActiveProject;
        }

        /// <summary>Fires the events of a project update, before and after it, as the host does.</summary>
        public void UpdateProject(UpdateReason reason)
        {
            if (OnProjectUpdating != null) OnProjectUpdating(ActiveProject, reason);
            if (OnProjectUpdated != null) OnProjectUpdated(ActiveProject, reason);
        }

        /// <summary>Fires the events of an experiment update, before and after it, as the host does.</summary>
        public void UpdateExperiment(UpdateReason reason)
        {
            if (OnExperimentUpdating != null) OnExperimentUpdating(ActiveProject.ActiveExperiment, reason);
            if (OnExperimentUpdated != null) OnExperimentUpdated(ActiveProject.ActiveExperiment, reason);
        }
    }
}
