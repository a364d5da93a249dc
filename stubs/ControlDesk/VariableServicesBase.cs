// Stand-in for the host program (ControlDesk): the variable services base classes
// (torneTec.Common.VariableServices and .VariablesManagement) that the library derives from.
using System;
using System.Collections;
using System.Collections.Generic;
using torneTec.Common.BasicVarDesc;
using torneTec.Common.VariableServicesInterfaces;
using torneTec.Common.VariableServicesInterfaces.VariableBrowser;

namespace torneTec.Common.VariableServices
{
    /// <summary>
    /// Gives access to the variables management of the tool; the derived class creates it.
    /// </summary>
    public abstract class VariableServicesManager : IVsVariableServicesManager
    {
        private IVsVariablesManagement variablesManagement;

        protected VariableServicesManager()
        {
            Instance = this;
        }

        public static VariableServicesManager Instance { get; private set; }

        public IVsVariablesManagement VariablesManagement
        {
            get
            {
                if (variablesManagement == null)
                {
                    variablesManagement = CreateVariablesManagement();
                }
                return variablesManagement;
            }
        }

        protected abstract IVsVariablesManagement CreateVariablesManagement();
    }
}

namespace torneTec.Common.VariableServices.VariablesManagement
{
    public abstract class VsVariablesManagement : IVsVariablesManagement
    {
        private readonly Dictionary<string, IVsVariableDescriptions> platformVariableDescriptions = new Dictionary<string, IVsVariableDescriptions>();

        public abstract IVsVariableDescriptionsEx VariableDescriptions { get; }

        public abstract IVsVariableBrowser VariableBrowser { get; }

        public abstract IVsVariableDescriptions GetVariableDescriptionsForPlatform(string platformName);

        /// <summary>
        /// The variable descriptions of a platform, created once by the derived class.
        /// </summary>
        public IVsVariableDescriptions GetPlatformVariableDescriptions(string platformName)
        {
            IVsVariableDescriptions result;
            if (!platformVariableDescriptions.TryGetValue(platformName, out result))
            {
                result = CreateVariableDescriptions(platformName);
                platformVariableDescriptions.Add(platformName, result);
            }
            return result;
        }

        protected abstract IVsVariableDescriptions CreateVariableDescriptions(string platformName);
    }

    public abstract class VsVariableDescriptions : IVsVariableDescriptions, IEnumerable<IVsVariableDescription>, IDisposable
    {
        private readonly List<IVsVariableDescription> items = new List<IVsVariableDescription>();

        public string PlatformName { get; set; }

        public abstract object AutomationObject { get; }

        public IList<IVsVariableDescription> Items
        {
            get { return items; }
        }

        public int Count
        {
            get { return items.Count; }
        }

        [System.Runtime.CompilerServices.IndexerName("ItemAt")]
        public IVsVariableDescription this[int index]
        {
            get { return items[index]; }
        }

        public IVsVariableDescription Item(int index)
        {
            return items[index];
        }

        public void Add(IVsVariableDescription item)
        {
            items.Add(item);
        }

        public IEnumerator<IVsVariableDescription> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return items.GetEnumerator();
        }

        public virtual void Dispose()
        {
            items.Clear();
        }
    }

    /// <summary>
    /// The variable descriptions of the current V-Model database.
    /// </summary>
    public abstract class VsVariableDescriptionsEx : VsVariableDescriptions, IVsVariableDescriptionsEx
    {
        public VariableDescriptions VariableDescriptions
        {
            get { return new DatabaseManagerClass().CurrentDatabase.VariableDescriptions; }
        }

        public abstract IVsVariableDescriptions Import(string fileName);

        protected abstract void CreateVsVariableDescriptionsEx();
    }

    public abstract class VsVariableDescription : IVsVariableDescription
    {
        protected VsVariableDescription(VsVariableDescriptions parent)
        {
            Parent = parent;
        }

        public VsVariableDescriptions Parent { get; private set; }

        public IVDVariableDescription VariableDescription { get; set; }

        public abstract object AutomationObject { get; }

        /// <summary>
        /// Writes a database that holds this description.
        /// </summary>
        public virtual void Export(string targetFile)
        {
            DatabaseFile.Write(targetFile, new[] { (VariableDescription)VariableDescription });
        }
    }
}
