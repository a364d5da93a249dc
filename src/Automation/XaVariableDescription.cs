/*
 * Adapts a VmVsVariableDescription for COM automation clients. Each IXaVariableDescription member
 * follows one pattern: if m_STAInvoker reports InvokeRequired, the member hands the invoker a
 * lambda that calls the same member again. Otherwise it opens an AutomationFlag scope, checks
 * IsValid, and either forwards to the matching IXaVariableDescriptionInternal member or throws a
 * COMException. The internal members read the navigator item behind the description for its flags,
 * storage path and names. The internal Activate and Remove throw NotSupportedException, so the
 * public Activate and Remove end in that exception whenever the object is valid.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using torneTec.Common.Automation;
using torneTec.ProjectExperimentInternalLib5;
using torneTec.ToolAutomation.ControlDeskNG;
using torneTec.ToolAutomation.ControlDeskNG.Internal;
using torneTec.VariablesManagementLibrary.Helpers;
using torneTec.VariablesManagementLibrary.VariableServices;
using PlatformManagement = torneTec.InterfaceDefinitions.PlatformManagement;

namespace torneTec.VariablesManagementLibrary.Automation
{
    [ComVisible(true)]
    [ComDefaultInterface(typeof (IXaVariableDescription))]
    public class XaVariableDescription : IXaVariableDescription, IXaVariableDescriptionInternal
    {
        /// <summary>
        /// One invoker per instance; every public automation member consults it first to decide
        /// whether the call must be re-dispatched.
        /// </summary>
        private readonly STAInvoker m_STAInvoker = new STAInvoker();

        public XaVariableDescription(VmVsVariableDescription variableDescription)
        {
            VariableDescription = variableDescription;
        }

        public string Platform { get; set; }

        /// <summary>
        /// Re-read from VariableDescription on each access, so replacing VariableDescription
        /// changes which navigator item the internal members read.
        /// </summary>
        public IDSNavigatorItem6 NiVariableDescription
        {
            get { return VariableDescription.NIVariableDescription; }
        }

        public VmVsVariableDescription VariableDescription { get; set; }

        #region IXaVariableDescription Implementation

        /// <summary>
        /// Reached from the public Activate only after the validity check has passed.
        /// </summary>
        IXaActiveVariableDescription IXaVariableDescriptionInternal.Activate()
        {
            throw new System.NotSupportedException();
        }

        bool IXaVariableDescriptionInternal.Active
        {
            // Masks Flags with the active tree-item flag and converts the result, so any nonzero
            // result gives true; Flags of 0 gives false.
            get { return System.Convert.ToBoolean(NiVariableDescription.Flags & (int)DsProjectExperimentTreeItemFlagsConstant.dsProjectExperimentTvfxActive); }
        }

        string IXaVariableDescriptionInternal.FullName
        {
            // Joins storage path and item name with a single backslash: a path of A\B and a name
            // of C give A\B\C.
            get { return string.Format("{0}\\{1}", NiVariableDescription.StoragePath, NiVariableDescription.Name); }
        }

        string IXaVariableDescriptionInternal.Name
        {
            // Uses the display name, which can differ from the Name used in FullName.
            get { return NiVariableDescription.DisplayName; }
        }

        void IXaVariableDescriptionInternal.Remove()
        {
            throw new System.NotSupportedException();
        }

        bool IXaVariableDescription.Active
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // The lambda calls this same getter again through the invoker, so the validity
                    // check and the read happen inside the call the invoker runs instead of on the
                    // current thread.
                    STAInvoker.STACallWrapper<bool> method =
                        () => ((IXaVariableDescription) this).Active;
                    return m_STAInvoker.Call(method);
                }
                else
                {
                    // The flag scope covers both the check and the read, and it is disposed when
                    // the block exits, including when the exception below is thrown.
                    using (new AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            return ((IXaVariableDescriptionInternal) this).Active;
                        }

                        // Invalid means the wrapped description no longer holds an automation
                        // object.
                        throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                    }
                }
            }
        }

        string IXaVariableDescription.Name
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<string> method =
                        () => ((IXaVariableDescription) this).Name;
                    return m_STAInvoker.Call(method);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            return ((IXaVariableDescriptionInternal) this).Name;
                        }

                        throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                    }
                }
            }
        }

        string IXaVariableDescription.FullName
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // Re-dispatches like Name; the result is the storage path joined with the item
                    // name.
                    STAInvoker.STACallWrapper<string> method =
                        () => ((IXaVariableDescription) this).FullName;
                    return m_STAInvoker.Call(method);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            return ((IXaVariableDescriptionInternal) this).FullName;
                        }

                        throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                    }
                }
            }
        }

        IXaActiveVariableDescription IXaVariableDescription.Activate()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                // Re-dispatches so Activate runs through the invoker; on a valid object it ends in
                // the NotSupportedException from the internal Activate.
                STAInvoker.STACallWrapper<IXaActiveVariableDescription> method =
                    () => ((IXaVariableDescription) this).Activate();
                return m_STAInvoker.Call(method);
            }
            else
            {
                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        return ((IXaVariableDescriptionInternal) this).Activate();
                    }

                    throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                }
            }
        }

        void IXaVariableDescription.Remove()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapperVoid method = () => ((IXaVariableDescription) this).Remove();
                m_STAInvoker.Call(method);
            }
            else
            {
                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        ((IXaVariableDescriptionInternal) this).Remove();
                    }
                    else
                    {
                        throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                    }
                }
            }
        }
        #endregion

        private bool IsValid
        {
            // Validity depends only on the wrapped description still holding an automation object;
            // the navigator item is not checked.
            get { return VariableDescription.AutomationObject != null; }
        }
    }
}
