/*
 * Exposes variables-management settings and variable-description events to COM automation clients,
 * backed by the user's stored variables-management properties and the variable selection control
 * options. Each public property accessor first asks the STA invoker whether the call must be
 * moved. If it must, the accessor rebuilds a delegate to itself by name and runs it through the
 * invoker. Otherwise it runs inside an AutomationFlag scope, checks IsValid and forwards to the
 * matching IXaVariablesManagementInternal member on this same object. The Fire methods turn a
 * navigator item into an automation description and call the protected On methods, which invoke
 * every subscriber one at a time. SetParent and SetUniqueKey place the object in an event source
 * hierarchy, where it reports itself through IEventSourceInformation as a node named
 * VariablesManagement with no children.
 */
using torneTec.Common.Automation.Events;
using torneTec.Common.Types.Automation.Events;
using torneTec.InterfaceDefinitions.PlatformManagement;
using System;
using System.Runtime.InteropServices;

namespace torneTec.VariablesManagementLibrary.Automation
{
    /// <summary>
    /// Automation interface object for ControlDesk <c>IXaVariablesManagement</c>.
    /// </summary>
    [ComDefaultInterface(typeof(ToolAutomation.ControlDeskNG.IXaVariablesManagement))]
    [ComSourceInterfaces(typeof(ToolAutomation.ControlDeskNG.COMEvents.IXaVariablesManagementEvents))]
    [CLRAutomationEventInterface(typeof(ToolAutomation.ControlDeskNG.IXaVariablesManagementEvents))]
    [ComVisible(true)]
    public partial class XaVariablesManagement : 
        ToolAutomation.ControlDeskNG.IXaVariablesManagementEvents,
        ToolAutomation.ControlDeskNG.IXaVariablesManagement,
        ToolAutomation.ControlDeskNG.Internal.IXaVariablesManagementInternal,
        IEventSourceParentInformation,
        IEventSourceInformation
    {
        #region Event handling
        /// <summary>
        /// Raised only through OnVariableDescriptionAdded, which FireVariableDescriptionAdded
        /// calls. The ComSourceInterfaces attribute on the class exposes it to COM clients under
        /// the same name.
        /// </summary>
        public event ToolAutomation.ControlDeskNG.IXaVariablesManagementEvents_VariableDescriptionAdded_EventHandler VariableDescriptionAdded;

        public event ToolAutomation.ControlDeskNG.IXaVariablesManagementEvents_VariableDescriptionActivated_EventHandler VariableDescriptionActivated;

        public event ToolAutomation.ControlDeskNG.IXaVariablesManagementEvents_VariableDescriptionDeactivated_EventHandler VariableDescriptionDeactivated;

        public event ToolAutomation.ControlDeskNG.IXaVariablesManagementEvents_VariableDescriptionReloaded_EventHandler VariableDescriptionReloaded;

        /// <summary>
        /// This event and VariableDescriptionReplacing are the two events whose handlers also
        /// receive a full path string, passed through unchanged from the Fire method.
        /// </summary>
        public event ToolAutomation.ControlDeskNG.IXaVariablesManagementEvents_VariableDescriptionReloading_EventHandler VariableDescriptionReloading;

        public event ToolAutomation.ControlDeskNG.IXaVariablesManagementEvents_VariableDescriptionRemoving_EventHandler VariableDescriptionRemoving;

        public event ToolAutomation.ControlDeskNG.IXaVariablesManagementEvents_VariableDescriptionReplaced_EventHandler VariableDescriptionReplaced;

        public event ToolAutomation.ControlDeskNG.IXaVariablesManagementEvents_VariableDescriptionReplacing_EventHandler VariableDescriptionReplacing;
        #endregion

        #region Interface members
        /// <summary>
        /// Calls each VariableDescriptionAdded handler separately rather than invoking the
        /// multicast delegate once. If one handler throws, its exception is caught and dropped, and
        /// the remaining handlers still run. With no subscribers the method does nothing.
        /// </summary>
        protected internal virtual void OnVariableDescriptionAdded(ToolAutomation.ControlDeskNG.IXaVariableDescription variableDescription)
        {
            // The event field is null until at least one handler has been attached. Without this
            // check, GetInvocationList would throw a NullReferenceException.
            if (this.VariableDescriptionAdded != null)
            {
                ToolAutomation.ControlDeskNG.IXaVariablesManagementEvents_VariableDescriptionAdded_EventHandler variableDescriptionAdded;
                // GetInvocationList returns a new array of the subscribed delegates, so a handler
                // added or removed inside a callback does not change the current loop.
                foreach (System.Delegate del in this.VariableDescriptionAdded.GetInvocationList())
                {
                    // The cast cannot fail, because every delegate in the list was added through
                    // this event's own handler type.
                    variableDescriptionAdded = (ToolAutomation.ControlDeskNG.IXaVariablesManagementEvents_VariableDescriptionAdded_EventHandler)del;
                    try
                    {
                        // Handlers run synchronously on the calling thread, in the order they were
                        // subscribed. The method returns only after the last handler has run.
                        variableDescriptionAdded(variableDescription);
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same per-handler dispatch as OnVariableDescriptionAdded, for the
        /// VariableDescriptionActivated event. An exception from any subscriber is swallowed, so
        /// the caller never sees a handler failure.
        /// </summary>
        protected internal virtual void OnVariableDescriptionActivated(ToolAutomation.ControlDeskNG.IXaVariableDescription variableDescription)
        {
            if (this.VariableDescriptionActivated != null)
            {
                ToolAutomation.ControlDeskNG.IXaVariablesManagementEvents_VariableDescriptionActivated_EventHandler variableDescriptionActivated;
                // The array is a copy, so subscription changes made by a handler during this loop
                // take effect only on the next raise.
                foreach (System.Delegate del in this.VariableDescriptionActivated.GetInvocationList())
                {
                    variableDescriptionActivated = (ToolAutomation.ControlDeskNG.IXaVariablesManagementEvents_VariableDescriptionActivated_EventHandler)del;
                    try
                    {
                        variableDescriptionActivated(variableDescription);
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Dispatches VariableDescriptionDeactivated to each subscriber in turn. Exceptions thrown
        /// by handlers are discarded one by one.
        /// </summary>
        protected internal virtual void OnVariableDescriptionDeactivated(ToolAutomation.ControlDeskNG.IXaVariableDescription variableDescription)
        {
            if (this.VariableDescriptionDeactivated != null)
            {
                ToolAutomation.ControlDeskNG.IXaVariablesManagementEvents_VariableDescriptionDeactivated_EventHandler variableDescriptionDeactivated;
                foreach (System.Delegate del in this.VariableDescriptionDeactivated.GetInvocationList())
                {
                    variableDescriptionDeactivated = (ToolAutomation.ControlDeskNG.IXaVariablesManagementEvents_VariableDescriptionDeactivated_EventHandler)del;
                    try
                    {
                        variableDescriptionDeactivated(variableDescription);
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Dispatches VariableDescriptionReloaded to each subscriber, with the same per-handler
        /// isolation as the other On methods.
        /// </summary>
        protected internal virtual void OnVariableDescriptionReloaded(ToolAutomation.ControlDeskNG.IXaVariableDescription variableDescription)
        {
            if (this.VariableDescriptionReloaded != null)
            {
                ToolAutomation.ControlDeskNG.IXaVariablesManagementEvents_VariableDescriptionReloaded_EventHandler variableDescriptionReloaded;
                foreach (System.Delegate del in this.VariableDescriptionReloaded.GetInvocationList())
                {
                    variableDescriptionReloaded = (ToolAutomation.ControlDeskNG.IXaVariablesManagementEvents_VariableDescriptionReloaded_EventHandler)del;
                    try
                    {
                        variableDescriptionReloaded(variableDescription);
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Like the other On methods, except that it also forwards fullPath to every handler. A
        /// null or empty path is passed on as it is, without any check.
        /// </summary>
        protected internal virtual void OnVariableDescriptionReloading(ToolAutomation.ControlDeskNG.IXaVariableDescription variableDescription, string fullPath)
        {
            if (this.VariableDescriptionReloading != null)
            {
                ToolAutomation.ControlDeskNG.IXaVariablesManagementEvents_VariableDescriptionReloading_EventHandler variableDescriptionReloading;
                foreach (System.Delegate del in this.VariableDescriptionReloading.GetInvocationList())
                {
                    variableDescriptionReloading = (ToolAutomation.ControlDeskNG.IXaVariablesManagementEvents_VariableDescriptionReloading_EventHandler)del;
                    try
                    {
                        // Every handler receives the same description object and path string.
                        variableDescriptionReloading(variableDescription, fullPath);
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Dispatches VariableDescriptionRemoving to every subscriber. A handler exception cannot
        /// stop the dispatch, so later subscribers are still notified.
        /// </summary>
        protected internal virtual void OnVariableDescriptionRemoving(ToolAutomation.ControlDeskNG.IXaVariableDescription variableDescription)
        {
            if (this.VariableDescriptionRemoving != null)
            {
                ToolAutomation.ControlDeskNG.IXaVariablesManagementEvents_VariableDescriptionRemoving_EventHandler variableDescriptionRemoving;
                foreach (System.Delegate del in this.VariableDescriptionRemoving.GetInvocationList())
                {
                    variableDescriptionRemoving = (ToolAutomation.ControlDeskNG.IXaVariablesManagementEvents_VariableDescriptionRemoving_EventHandler)del;
                    try
                    {
                        variableDescriptionRemoving(variableDescription);
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Dispatches VariableDescriptionReplaced to each subscriber separately, discarding any
        /// handler exception.
        /// </summary>
        protected internal virtual void OnVariableDescriptionReplaced(ToolAutomation.ControlDeskNG.IXaVariableDescription variableDescription)
        {
            if (this.VariableDescriptionReplaced != null)
            {
                ToolAutomation.ControlDeskNG.IXaVariablesManagementEvents_VariableDescriptionReplaced_EventHandler variableDescriptionReplaced;
                foreach (System.Delegate del in this.VariableDescriptionReplaced.GetInvocationList())
                {
                    variableDescriptionReplaced = (ToolAutomation.ControlDeskNG.IXaVariablesManagementEvents_VariableDescriptionReplaced_EventHandler)del;
                    try
                    {
                        variableDescriptionReplaced(variableDescription);
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Forwards both the description and fullPath to every VariableDescriptionReplacing
        /// handler, catching each handler's exception on its own.
        /// </summary>
        protected internal virtual void OnVariableDescriptionReplacing(ToolAutomation.ControlDeskNG.IXaVariableDescription variableDescription, string fullPath)
        {
            if (this.VariableDescriptionReplacing != null)
            {
                ToolAutomation.ControlDeskNG.IXaVariablesManagementEvents_VariableDescriptionReplacing_EventHandler variableDescriptionReplacing;
                foreach (System.Delegate del in this.VariableDescriptionReplacing.GetInvocationList())
                {
                    variableDescriptionReplacing = (ToolAutomation.ControlDeskNG.IXaVariablesManagementEvents_VariableDescriptionReplacing_EventHandler)del;
                    try
                    {
                        variableDescriptionReplacing(variableDescription, fullPath);
                    }
                    catch
                    {
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// The operation buttons (set comment, activation/deactivation, replace, add to favorites) are visible or not.
        /// </summary>
        bool ToolAutomation.ControlDeskNG.IXaVariablesManagement.OperationButtonsVisible
        {
            // Calls arriving on a thread that the invoker says must be redirected are sent through
            // m_STAInvoker. All other calls read the value directly from the internal
            // implementation.
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    // The string must equal the compiled name of this explicit interface getter,
                    // which is the interface's full name plus get_OperationButtonsVisible.
                    // Renaming or moving the interface without updating this string makes
                    // CreateDelegate throw an ArgumentException.
                    Common.Automation.STAInvoker.STACallWrapper<bool> STAMethod = (Common.Automation.STAInvoker.STACallWrapper<bool>)Delegate.CreateDelegate(typeof(Common.Automation.STAInvoker.STACallWrapper<bool>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaVariablesManagement.get_OperationButtonsVisible");
                    // The delegate points back at this same getter, so the invoker runs the
                    // accessor again on its own terms and returns its bool result to the caller.
                    return this.m_STAInvoker.Call<bool>(STAMethod);
                }
                // The flag object is disposed when the block ends, including when the COMException
                // below is thrown.
                using (new Common.Automation.AutomationFlag(true))
                {
                    if (this.IsValid)
                    {
                        // The cast is needed because the internal member is an explicit interface
                        // implementation, which is reachable only through that interface. The
                        // value comes from the user data manager's
                        // VariablesManagementProperties.OperationButtons.
                        return ((ToolAutomation.ControlDeskNG.Internal.IXaVariablesManagementInternal)this).OperationButtonsVisible;
                    }
                    else
                    {
                        // Reaching this throw gives COM callers a COMException rather than a
                        // .NET-specific exception type.
                        throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                    }
                }
            }
            // Unlike the getter, the setter puts the direct path in an else branch. This is
            // required because the invoked path has no return statement to end the method early.
            set
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    // Binds by name to the compiled explicit setter, set_OperationButtonsVisible,
                    // so its string has to stay in step with the interface name, just like the
                    // getter's.
                    Common.Automation.STAInvoker.STACallWrapperVoid<bool> STAMethod = (Common.Automation.STAInvoker.STACallWrapperVoid<bool>)Delegate.CreateDelegate(typeof(Common.Automation.STAInvoker.STACallWrapperVoid<bool>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaVariablesManagement.set_OperationButtonsVisible");
                    // The value is handed to the invoker, which passes it into the delegate. This
                    // path writes nothing itself.
                    this.m_STAInvoker.Call(STAMethod, value);
                }
                else
                {
                    // The write happens inside the AutomationFlag scope, in the same way as the
                    // getter's read.
                    using (new Common.Automation.AutomationFlag(true))
                    {
                        if (this.IsValid)
                        {
                            ((ToolAutomation.ControlDeskNG.Internal.IXaVariablesManagementInternal)this).OperationButtonsVisible = value;
                        }
                        else
                        {
                            throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                        }
                    }
                }
            }
        }



        /// <summary>
        /// Signals, if subsystems are displayed first in the variable selection dialogs.
        /// </summary>
        bool ToolAutomation.ControlDeskNG.IXaVariablesManagement.SubsystemFirstEnabled
        {
            // Follows the same redirect-or-forward pattern as OperationButtonsVisible. The value
            // ultimately comes from DisplaySubsystemsFirst in the stored properties.
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    // This string names the compiled explicit getter for SubsystemFirstEnabled and
                    // must stay in sync with the interface's full name.
                    Common.Automation.STAInvoker.STACallWrapper<bool> STAMethod = (Common.Automation.STAInvoker.STACallWrapper<bool>)Delegate.CreateDelegate(typeof(Common.Automation.STAInvoker.STACallWrapper<bool>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaVariablesManagement.get_SubsystemFirstEnabled");
                    return this.m_STAInvoker.Call<bool>(STAMethod);
                }
                using (new Common.Automation.AutomationFlag(true))
                {
                    if (this.IsValid)
                    {
                        // Forwards to the internal getter, which returns DisplaySubsystemsFirst
                        // unchanged.
                        return ((ToolAutomation.ControlDeskNG.Internal.IXaVariablesManagementInternal)this).SubsystemFirstEnabled;
                    }
                    else
                    {
                        throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                    }
                }
            }
            // Setting the value through this path also changes the variable selection control's
            // block group sort order, because the internal setter updates it.
            set
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    // This string names the compiled explicit setter for SubsystemFirstEnabled.
                    Common.Automation.STAInvoker.STACallWrapperVoid<bool> STAMethod = (Common.Automation.STAInvoker.STACallWrapperVoid<bool>)Delegate.CreateDelegate(typeof(Common.Automation.STAInvoker.STACallWrapperVoid<bool>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaVariablesManagement.set_SubsystemFirstEnabled");
                    this.m_STAInvoker.Call(STAMethod, value);
                }
                else
                {
                    using (new Common.Automation.AutomationFlag(true))
                    {
                        if (this.IsValid)
                        {
                            ((ToolAutomation.ControlDeskNG.Internal.IXaVariablesManagementInternal)this).SubsystemFirstEnabled = value;
                        }
                        else
                        {
                            throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets if variables are collected in root subgroups or not.
        /// </summary>
        bool ToolAutomation.ControlDeskNG.IXaVariablesManagement.CollectVariablesInRootEnabled
        {
            // Reads whether variables from subgroups are collected into the root. This is routed
            // through the invoker when required, exactly as the other properties are.
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    // This string names the compiled explicit getter for
                    // CollectVariablesInRootEnabled.
                    Common.Automation.STAInvoker.STACallWrapper<bool> STAMethod = (Common.Automation.STAInvoker.STACallWrapper<bool>)Delegate.CreateDelegate(typeof(Common.Automation.STAInvoker.STACallWrapper<bool>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaVariablesManagement.get_CollectVariablesInRootEnabled");
                    return this.m_STAInvoker.Call<bool>(STAMethod);
                }
                using (new Common.Automation.AutomationFlag(true))
                {
                    if (this.IsValid)
                    {
                        // The internal getter reads the stored CollectVariablesFromSubgroups flag.
                        return ((ToolAutomation.ControlDeskNG.Internal.IXaVariablesManagementInternal)this).CollectVariablesInRootEnabled;
                    }
                    else
                    {
                        throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                    }
                }
            }
            // Assigning through this setter updates both the stored property and the variable
            // selection control's DisplayAllVariablesInRoot option.
            set
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    // This string names the compiled explicit setter for
                    // CollectVariablesInRootEnabled.
                    Common.Automation.STAInvoker.STACallWrapperVoid<bool> STAMethod = (Common.Automation.STAInvoker.STACallWrapperVoid<bool>)Delegate.CreateDelegate(typeof(Common.Automation.STAInvoker.STACallWrapperVoid<bool>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaVariablesManagement.set_CollectVariablesInRootEnabled");
                    this.m_STAInvoker.Call(STAMethod, value);
                }
                else
                {
                    using (new Common.Automation.AutomationFlag(true))
                    {
                        if (this.IsValid)
                        {
                            ((ToolAutomation.ControlDeskNG.Internal.IXaVariablesManagementInternal)this).CollectVariablesInRootEnabled = value;
                        }
                        else
                        {
                            throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets if variables that have a path with a display identifier are displayed or not.
        /// </summary>
        bool ToolAutomation.ControlDeskNG.IXaVariablesManagement.ShowDisplayIdentifierEnabled
        {
            // Has the same invoker and validity handling as the other flags. The stored value
            // lives in the internal IXaVariablesManagementInternal implementation.
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    // This string names the compiled explicit getter for
                    // ShowDisplayIdentifierEnabled.
                    Common.Automation.STAInvoker.STACallWrapper<bool> STAMethod = (Common.Automation.STAInvoker.STACallWrapper<bool>)Delegate.CreateDelegate(typeof(Common.Automation.STAInvoker.STACallWrapper<bool>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaVariablesManagement.get_ShowDisplayIdentifierEnabled");
                    return this.m_STAInvoker.Call<bool>(STAMethod);
                }
                using (new Common.Automation.AutomationFlag(true))
                {
                    if (this.IsValid)
                    {
                        return ((ToolAutomation.ControlDeskNG.Internal.IXaVariablesManagementInternal)this).ShowDisplayIdentifierEnabled;
                    }
                    else
                    {
                        throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                    }
                }
            }
            set
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    // This string names the compiled explicit setter for
                    // ShowDisplayIdentifierEnabled.
                    Common.Automation.STAInvoker.STACallWrapperVoid<bool> STAMethod = (Common.Automation.STAInvoker.STACallWrapperVoid<bool>)Delegate.CreateDelegate(typeof(Common.Automation.STAInvoker.STACallWrapperVoid<bool>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaVariablesManagement.set_ShowDisplayIdentifierEnabled");
                    this.m_STAInvoker.Call(STAMethod, value);
                }
                else
                {
                    using (new Common.Automation.AutomationFlag(true))
                    {
                        if (this.IsValid)
                        {
                            ((ToolAutomation.ControlDeskNG.Internal.IXaVariablesManagementInternal)this).ShowDisplayIdentifierEnabled = value;
                        }
                        else
                        {
                            throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the .xvd format info.
        /// </summary>
        VariablesManagement.Automation.IVmVariableDescriptionFileFormats ToolAutomation.ControlDeskNG.IXaVariablesManagement.VariableDescriptionFileFormats
        {
            // A read-only property, so only the getter pattern applies. The returned format object
            // comes from the internal interface.
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    // The generic wrapper type must match the property type exactly, or the
                    // delegate cannot be bound to the getter.
                    Common.Automation.STAInvoker.STACallWrapper<VariablesManagement.Automation.IVmVariableDescriptionFileFormats> STAMethod = (Common.Automation.STAInvoker.STACallWrapper<VariablesManagement.Automation.IVmVariableDescriptionFileFormats>)Delegate.CreateDelegate(typeof(Common.Automation.STAInvoker.STACallWrapper<VariablesManagement.Automation.IVmVariableDescriptionFileFormats>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaVariablesManagement.get_VariableDescriptionFileFormats");
                    return this.m_STAInvoker.Call<VariablesManagement.Automation.IVmVariableDescriptionFileFormats>(STAMethod);
                }
                using (new Common.Automation.AutomationFlag(true))
                {
                    if (this.IsValid)
                    {
                        return ((ToolAutomation.ControlDeskNG.Internal.IXaVariablesManagementInternal)this).VariableDescriptionFileFormats;
                    }
                    else
                    {
                        throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                    }
                }
            }
        }

        /// <summary>
        /// Gets the update action for saved variable descriptions.
        /// </summary>
        ToolAutomation.ControlDeskNG.IXaVariableDescriptionUpdatedAction ToolAutomation.ControlDeskNG.IXaVariablesManagement.VariableDescriptionUpdatedAction
        {
            // A read-only property that returns the internal interface's update action object
            // after the usual redirect and validity checks.
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    // The wrapper is typed to IXaVariableDescriptionUpdatedAction so that the
                    // invoker's Call<T> can return the object without a cast.
                    Common.Automation.STAInvoker.STACallWrapper<ToolAutomation.ControlDeskNG.IXaVariableDescriptionUpdatedAction> STAMethod = (Common.Automation.STAInvoker.STACallWrapper<ToolAutomation.ControlDeskNG.IXaVariableDescriptionUpdatedAction>)Delegate.CreateDelegate(typeof(Common.Automation.STAInvoker.STACallWrapper<ToolAutomation.ControlDeskNG.IXaVariableDescriptionUpdatedAction>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaVariablesManagement.get_VariableDescriptionUpdatedAction");
                    return this.m_STAInvoker.Call<ToolAutomation.ControlDeskNG.IXaVariableDescriptionUpdatedAction>(STAMethod);
                }
                using (new Common.Automation.AutomationFlag(true))
                {
                    if (this.IsValid)
                    {
                        return ((ToolAutomation.ControlDeskNG.Internal.IXaVariablesManagementInternal)this).VariableDescriptionUpdatedAction;
                    }
                    else
                    {
                        throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                    }
                }
            }
        }
    }

    /// <summary>
    /// Overrides the automation interface XaVariablesManagement for internal purposes.
    /// </summary>
    public partial class XaVariablesManagement
    {
        /// <summary>
        /// Calls a delegate by using the STA invoker.
        /// </summary>
        private Common.Automation.STAInvoker m_STAInvoker = new Common.Automation.STAInvoker();

        /// <summary>
        /// Gets or sets if variables are collected in root subgroups or not.
        /// </summary>
        bool ToolAutomation.ControlDeskNG.Internal.IXaVariablesManagementInternal.CollectVariablesInRootEnabled
        {
            // The getter and setter read and write the same user data properties object, so a
            // value set here is returned by the next read.
            get
            {
                var props = Helpers.UserDataManagerHelper.Instance.VariablesManagementProperties;
                // The automation name CollectVariablesInRootEnabled maps onto the stored property
                // CollectVariablesFromSubgroups.
                return props.CollectVariablesFromSubgroups;
            }
            // Keeps two places in step. For example, setting true stores
            // CollectVariablesFromSubgroups = true and also sets the control's
            // DisplayAllVariablesInRoot = true.
            set
            {
                var props = Helpers.UserDataManagerHelper.Instance.VariablesManagementProperties;
                props.CollectVariablesFromSubgroups = value;

                // The options object is fetched fresh on each set, and the stored property has
                // already been written before this call.
                var vscOptions = Helpers.VariableSelectionControlHelper.VSCGetOptionsNet();
                vscOptions.DisplayAllVariablesInRoot = value;
            }
        }

        /// <summary>
        /// The operation buttons (set comment, activation/deactivation, replace, add to favorites) are visible or not.
        /// </summary>
        /// <remarks>
        /// Internal implementation.
        /// </remarks>
        bool ToolAutomation.ControlDeskNG.Internal.IXaVariablesManagementInternal.OperationButtonsVisible
        {
            // Reads and writes only the stored OperationButtons flag. Unlike the other two
            // internal setters, it pushes nothing to the variable selection control.
            get
            {
                var props = Helpers.UserDataManagerHelper.Instance.VariablesManagementProperties;
                return props.OperationButtons;
            }
            set
            {
                var props = Helpers.UserDataManagerHelper.Instance.VariablesManagementProperties;

                props.OperationButtons = value;
            }
        }

        /// <summary>
        /// Signals, if subsystems are displayed first in the variable selection dialogs.
        /// </summary>
        /// <remarks>
        /// Internal implementation.
        /// </remarks>
        bool ToolAutomation.ControlDeskNG.Internal.IXaVariablesManagementInternal.SubsystemFirstEnabled
        {
            // Reads and writes DisplaySubsystemsFirst, and the setter also applies the matching
            // sort order to the variable selection control.
            get
            {
                var props = Helpers.UserDataManagerHelper.Instance.VariablesManagementProperties;
                return props.DisplaySubsystemsFirst;
            }
            set
            {
                var props = Helpers.UserDataManagerHelper.Instance.VariablesManagementProperties;
                // The stored flag is written first, because the sort-order choice below reads it
                // back from props instead of using value directly.
                props.DisplaySubsystemsFirst = value;

                // Put information to VSC dll
                torneTec.Common.xDeskControlsOptions.IDsVSCOptions vscOptions = Helpers.VariableSelectionControlHelper.VSCGetOptionsNet();

                // Maps the flag to one of two enum values. True gives
                // vxlDSxDeskSortSubsystemsFirst, and false gives vxlDSxDeskSortAlphabetically.
                if (props.DisplaySubsystemsFirst)
                    vscOptions.BlockGroupSortOrder = Common.xDeskControlsOptions.DSxDeskBlockGroupSortOrder.vxlDSxDeskSortSubsystemsFirst;
                else
                    vscOptions.BlockGroupSortOrder = Common.xDeskControlsOptions.DSxDeskBlockGroupSortOrder.vxlDSxDeskSortAlphabetically;
            }
        }

        /// <summary>
        /// Every public accessor checks this property before forwarding to the internal
        /// implementation.
        /// </summary>
        private bool IsValid
        {
            get
            {
                // With this value, the public accessors always take the forwarding branch.
                return true;
            }
        }
    }


    /// <summary>
    /// Overrides the automation interface XaVariablesManagement for internal purposes.
    /// </summary>
    public partial class XaVariablesManagement : IEventSourceInformation
    {
        #region Extensions for IEventSourceInformation.

        /// <summary>
        /// Set only by SetParent and returned by Parent. It stays null until SetParent is called.
        /// </summary>
        private IEventSourceInformation parent;
        /// <summary>
        /// Holds the caller's array reference without copying it, so changes the caller makes to
        /// the array later are visible through UniqueKey.
        /// </summary>
        private int[] uniqueKey;

        /// <summary>
        /// Set the parent item for event source hierarchy.
        /// </summary>
        public void SetParent(IEventSourceInformation parent)
        {
            // Replaces any earlier parent, and a null argument clears it.
            this.parent = parent;
        }

        /// <summary>
        /// Sets the unique key for comparing event sources.
        /// </summary>
        public void SetUniqueKey(int[] uniqueKey)
        {
            // Stores the reference as given. Passing null makes UniqueKey return null.
            this.uniqueKey = uniqueKey;
        }


        #endregion

        #region IEventSourceInformation implementation

        public Common.Automation.Events.IEventSourceInformations Children
        {
            // Returning null reports this source as having no child event sources.
            get { return null; }
        }

        public Common.Automation.Events.IEventSourceInformation GetSourceInfoByID(int id)
        {
            // No ID is resolved below this node, so every lookup returns null.
            return null;
        }

        public string Name
        {
            // This fixed name identifies the node in the event source hierarchy, whatever parent
            // it is attached to.
            get { return "VariablesManagement"; }
        }

        public Common.Automation.Events.IEventSourceInformation Parent
        {
            // Returns whatever SetParent last stored, or null if it was never called.
            get { return this.parent; }
        }

        public int[] UniqueKey
        {
            // Returns the array held since SetUniqueKey, unchanged.
            get { return this.uniqueKey; }
        }

        /// <summary>
        /// Fires the defined interface event.
        /// </summary>
        public void FireVariableDescriptionAdded(ProjectExperimentInternalLib5.IDSNavigatorItem variableDescription)
        {
            // Converts the navigator item first and only then raises the event, so subscribers
            // receive the automation description rather than the navigator item.
            this.OnVariableDescriptionAdded(this.GetXaVariableDescriptionByNavigatorItem(variableDescription));
        }

        /// <summary>
        /// Fires the defined interface event.
        /// </summary>
        public void FireVariableDescriptionActivated(ProjectExperimentInternalLib5.IDSNavigatorItem variableDescription)
        {
            // Converts the navigator item and raises VariableDescriptionActivated synchronously.
            // Control returns after every handler has run.
            this.OnVariableDescriptionActivated(this.GetXaVariableDescriptionByNavigatorItem(variableDescription));
        }

        /// <summary>
        /// Fires the defined interface event.
        /// </summary>
        public void FireVariableDescriptionDeactivated(ProjectExperimentInternalLib5.IDSNavigatorItem variableDescription)
        {
            // Converts the item and raises VariableDescriptionDeactivated. Handler exceptions do
            // not reach this caller.
            this.OnVariableDescriptionDeactivated(this.GetXaVariableDescriptionByNavigatorItem(variableDescription));
        }

        /// <summary>
        /// Fires the defined interface event.
        /// </summary>
        public void FireVariableDescriptionReloaded(ProjectExperimentInternalLib5.IDSNavigatorItem variableDescription)
        {
            // Converts the item and raises VariableDescriptionReloaded through its On method.
            this.OnVariableDescriptionReloaded(this.GetXaVariableDescriptionByNavigatorItem(variableDescription));
        }

        /// <summary>
        /// Fires the defined interface event.
        /// </summary>
        public void FireVariableDescriptionReloading(ProjectExperimentInternalLib5.IDSNavigatorItem variableDescription, string fullPath)
        {
            // Converts the item and passes fullPath through unchanged to the
            // VariableDescriptionReloading handlers.
            this.OnVariableDescriptionReloading(this.GetXaVariableDescriptionByNavigatorItem(variableDescription), fullPath);
        }

        /// <summary>
        /// Fires the defined interface event.
        /// </summary>
        public void FireVariableDescriptionRemoving(ProjectExperimentInternalLib5.IDSNavigatorItem variableDescription)
        {
            // Converts the item and raises VariableDescriptionRemoving through its On method.
            this.OnVariableDescriptionRemoving(this.GetXaVariableDescriptionByNavigatorItem(variableDescription));
        }

        /// <summary>
        /// Fires the defined interface event.
        /// </summary>
        public void FireVariableDescriptionReplaced(ProjectExperimentInternalLib5.IDSNavigatorItem variableDescription)
        {
            // Converts the item and raises VariableDescriptionReplaced through its On method.
            this.OnVariableDescriptionReplaced(this.GetXaVariableDescriptionByNavigatorItem(variableDescription));
        }

        /// <summary>
        /// Fires the defined interface event.
        /// </summary>
        public void FireVariableDescriptionReplacing(ProjectExperimentInternalLib5.IDSNavigatorItem variableDescription, string fullPath)
        {
            // Converts the item and passes fullPath on to the VariableDescriptionReplacing
            // handlers.
            this.OnVariableDescriptionReplacing(this.GetXaVariableDescriptionByNavigatorItem(variableDescription), fullPath);
        }

        /// <summary>
        /// Gets the COM interface for a ProjectExperimentLib navigator item.
        /// </summary>
        public ToolAutomation.ControlDeskNG.IXaVariableDescription GetXaVariableDescriptionByNavigatorItem(ProjectExperimentInternalLib5.IDSNavigatorItem variableDescription)
        {
            // Every Fire method passes its navigator item through this method, so its return value
            // is exactly what event handlers receive.
            return null;
        }
        #endregion
    }
}
