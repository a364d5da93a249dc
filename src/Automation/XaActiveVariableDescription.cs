/*
 * Exposes a variable description to COM automation clients. Each public member first asks the
 * shared STAInvoker whether the call must be marshalled. If so, it binds a delegate to the same
 * explicit interface member by name and runs it through the invoker. Otherwise it opens an
 * AutomationFlag scope, checks IsValid and forwards to the internal interface, whose members read
 * from the NIVariableDescription navigator item. Platform and NIVariableDescription must be set
 * before any public member can pass the validity check.
 */
using System;
using System.Dynamic;
using System.Runtime.InteropServices;
using System.Text;
using torneTec.Common.Automation;
using static torneTec.Common.Automation.STAInvoker;
using torneTec.Common.BasicVarDesc;
using torneTec.Common.Types.Utilities;
using torneTec.ProjectExperimentInternalLib5;
using torneTec.ToolAutomation.ControlDeskNG;
using torneTec.ToolAutomation.ControlDeskNG.Internal;
using torneTec.VariablesManagementLibrary.Helpers;
using torneTec.VariablesManagementLibrary.VariableServices;
using torneTec.XDeskFrameLib2;

namespace torneTec.VariablesManagementLibrary.Automation
{
    /// <summary>
    /// Defines the class XaActiveVariableDescription, which is the implementation of the interface IXaActiveVariableDescription
    /// </summary>
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IXaActiveVariableDescription))]
    public class XaActiveVariableDescription : DynamicObject, IXaActiveVariableDescription, IXaActiveVariableDescriptionInternal
    {
        /// <summary>
        /// One invoker per instance, used by every public member to decide whether a call must be
        /// marshalled.
        /// </summary>
        private STAInvoker m_STAInvoker = new STAInvoker();

        #region IXaActiveVariableDescription Members

        IXaDataSets IXaActiveVariableDescription.DataSets
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // The string must match the metadata name of this explicit interface getter;
                    // after a rename of the interface, namespace or property, CreateDelegate
                    // throws ArgumentException at runtime.
                    STACallWrapper<IXaDataSets> stacw = (STACallWrapper<IXaDataSets>)Delegate.CreateDelegate(typeof(STACallWrapper<IXaDataSets>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaActiveVariableDescription.get_DataSets");
                    // The invoker runs the delegate, which points back to this same getter.
                    return m_STAInvoker.Call<IXaDataSets>(stacw);
                }
                else
                {
                    // The using block disposes the flag even when the COMException below is
                    // thrown.
                    using (new AutomationFlag(true))
                    {
                        // Validity is recomputed from current project state on every call, so an
                        // object valid earlier can fail here later.
                        if (IsValid)
                        {
                            // The cast is needed because the internal members are explicit
                            // implementations, reachable only through the interface type.
                            return ((IXaActiveVariableDescriptionInternal)this).DataSets;
                        }
                        else
                        {
                            // COM clients receive this as a failed HRESULT carrying the message.
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Name corresponding to this object
        /// </summary>
        string IXaActiveVariableDescription.Name
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // Same name-based binding as DataSets; this string names get_Name.
                    STACallWrapper<string> stacw = (STACallWrapper<string>)Delegate.CreateDelegate(typeof(STACallWrapper<string>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaActiveVariableDescription.get_Name");
                    return m_STAInvoker.Call<string>(stacw);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            // Returns the navigator item's DisplayName, not the Name used to build
                            // FullName.
                            return ((IXaActiveVariableDescriptionInternal)this).Name;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Full Qualified name corresponding to this object
        /// </summary>
        string IXaActiveVariableDescription.FullName
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // Binds by name to get_FullName, so the string must follow any rename.
                    STACallWrapper<string> stacw = (STACallWrapper<string>)Delegate.CreateDelegate(typeof(STACallWrapper<string>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaActiveVariableDescription.get_FullName");
                    return m_STAInvoker.Call<string>(stacw);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            // Reaching this line means IsValid has already confirmed that
                            // NIVariableDescription is not null, which the internal getter
                            // dereferences.
                            return ((IXaActiveVariableDescriptionInternal)this).FullName;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Variables of this model, as active/inactive
        /// </summary>
        IXaVariables IXaActiveVariableDescription.Variables
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // Binds by name to get_Variables, so the string must follow any rename.
                    STACallWrapper<IXaVariables> stacw = (STACallWrapper<IXaVariables>)Delegate.CreateDelegate(typeof(STACallWrapper<IXaVariables>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaActiveVariableDescription.get_Variables");
                    return m_STAInvoker.Call<IXaVariables>(stacw);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            // IsValid has already confirmed that the navigator item's user data is
                            // an IVDVariableDescription, which the internal getter depends on.
                            return ((IXaActiveVariableDescriptionInternal)this).Variables;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// VariableDescription is reloaded if file has changed
        /// </summary>
        void IXaActiveVariableDescription.Reload()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                // A void method uses the non-generic wrapper, and the invoker's Call overload
                // returns nothing.
                STACallWrapperVoid stacw = (STACallWrapperVoid)Delegate.CreateDelegate(typeof(STACallWrapperVoid), this, "torneTec.ToolAutomation.ControlDeskNG.IXaActiveVariableDescription.Reload");
                m_STAInvoker.Call(stacw);
            }
            else
            {
                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        ((IXaActiveVariableDescriptionInternal)this).Reload();
                    }
                    else
                    {
                        // An inactive or missing description rejects Reload with the same
                        // COMException as the property getters.
                        throw new COMException("Object is invalid.");
                    }
                }
            }
        }

        /// <summary>
        /// Exchange a VariableDescription file
        /// </summary>
        /// <param name="FullName">new VariableDescription file path and name</param>
        void IXaActiveVariableDescription.Replace(string FullName)
        {
            if (m_STAInvoker.InvokeRequired)
            {
                // The generic void wrapper carries the single string argument.
                STACallWrapperVoid<string> stacw = (STACallWrapperVoid<string>)Delegate.CreateDelegate(typeof(STACallWrapperVoid<string>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaActiveVariableDescription.Replace");
                // FullName is passed along with the delegate, so it reaches the re-entered Replace
                // unchanged.
                m_STAInvoker.Call(stacw, FullName);
            }
            else
            {
                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        ((IXaActiveVariableDescriptionInternal)this).Replace(FullName);
                    }
                    else
                    {
                        // Invalid state rejects Replace before any argument is examined.
                        throw new COMException("Object is invalid.");
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Name of the Platform 
        /// </summary>
        public string Platform { get; set; }

        /// <summary>
        /// Navigator item corresponding to this object
        /// </summary>
        public IDSNavigatorItem6 NIVariableDescription { get; set; }

        #region IXaActiveVariableDescriptionInternal Members

        IXaDataSets IXaActiveVariableDescriptionInternal.DataSets
        {
            get
            {
                // The as cast yields null when the registered IXFApplication service is not an
                // _Application3.
                _Application3 application = ServiceAccess.GetService<IXFApplication>() as _Application3;
                if (application != null)
                {
                    _Components components = application.Components;
                }

                return null;
            }
        }

        string IXaActiveVariableDescriptionInternal.FullName
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                // The path is joined with a literal backslash; for example, StoragePath
                // "C:\Proj\VD" and Name "model.vd" give "C:\Proj\VD\model.vd".
                sb.AppendFormat("{0}\\{1}", NIVariableDescription.StoragePath, NIVariableDescription.Name);
                return sb.ToString();
            }
        }

        string IXaActiveVariableDescriptionInternal.Name
        {
            // Throws NullReferenceException if NIVariableDescription is unset; the public Name
            // getter avoids this through IsValid.
            get { return NIVariableDescription.DisplayName; }
        }

        void IXaActiveVariableDescriptionInternal.Reload()
        {
            throw new NotSupportedException();
        }

        void IXaActiveVariableDescriptionInternal.Replace(string fullName)
        {
            throw new NotSupportedException();
        }

        IXaVariables IXaActiveVariableDescriptionInternal.Variables
        {
            get
            {
                // The as cast gives null for other user-data types, so vd.Variables would throw;
                // this is why the public getter runs IsValid first.
                IVDVariableDescription vd = NIVariableDescription.UserDataUnknown as IVDVariableDescription;
                return new XaVariables(vd.Variables);
            }
        }
        #endregion
        
        /// <summary>
        /// Returning false makes every dynamic member lookup on this object fail, so late-bound
        /// callers get a binder error instead of a value.
        /// </summary>
        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            result = null;

            return false;
        }

        /// <summary>
        /// True only if all of these hold: an active experiment exists, a navigator item is found
        /// for Platform, NIVariableDescription is set, and its user data is an
        /// IVDVariableDescription whose Active value converts to true.
        /// </summary>
        private bool IsValid
        {
            get
            {
                bool valid = false;

                // Without an active experiment, the object is invalid regardless of its own
                // fields.
                IDSExperiment activeExperiment = ProjectExperimentHelper.Instance.GetActiveExperiment();

                if(activeExperiment != null)
                {
                    // The platform item is only tested for null; its presence gates validity, but
                    // none of its data is used.
                    IDSNavigatorItem6 platformItem = ProjectExperimentHelper.Instance.GetNiPlatform(Platform);
                    if (platformItem != null && NIVariableDescription != null)
                    {
                        IVDVariableDescription vd = NIVariableDescription.UserDataUnknown as IVDVariableDescription;
                        // Active is passed through Convert.ToBoolean rather than used directly,
                        // and any single failing condition leaves valid false.
                        if(vd != null && Convert.ToBoolean(vd.Active))
                        {
                            valid = true;
                        }
                    }
                }

                return valid;
            }
        }

    }
}
