/*
 * Exposes a calculated variable to COM automation clients through the IXaCalculatedVariable
 * interface. Every member follows one pattern: if m_STAInvoker reports that marshalling is needed,
 * the member wraps a call to itself in a delegate and hands it to the invoker. Otherwise it opens
 * an AutomationFlag scope, checks IsValid and forwards to the same member on the object's
 * IXaVariableBaseInternal view. An invalid object yields a COMException with the message "Object
 * is invalid." instead of a result.
 */
using System;
using System.Runtime.InteropServices;
using torneTec.Common.Automation;
using torneTec.Common.BasicVarDesc;
using torneTec.Common.VariableServicesInterfaces;
using torneTec.ToolAutomation.ControlDeskNG;
using torneTec.ToolAutomation.ControlDeskNG.Internal;
using torneTec.VariablesManagementLibrary.Properties;
using IXaCalculatedVariable = torneTec.ToolAutomation.ControlDeskNG.IXaCalculatedVariable;

namespace torneTec.VariablesManagementLibrary.Automation
{
    /// <summary>
    /// Automation object for a calculated variable.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof (IXaCalculatedVariable))]
    [ComVisible(true)]
    public class XaCalculatedVariable : XaBaseVariable, IXaCalculatedVariableInternal, IXaCalculatedVariable
    {
        /// <summary>
        /// Per-instance invoker consulted at the start of every interface member; its
        /// InvokeRequired decides whether the member runs directly or is routed through Call.
        /// </summary>
        private readonly STAInvoker m_STAInvoker = new STAInvoker();

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="varDescVariable">VarDesc variable object to be wrapped.</param>
        public XaCalculatedVariable(IVDVariable varDescVariable) : base(varDescVariable)
        {
        }

        #region IXaCalculatedVariable Members

        /// <summary>
        /// Explicit implementation, so these members are reachable only through an
        /// IXaCalculatedVariable reference, which keeps them apart from the internal interface
        /// members of the same name.
        /// </summary>
        IXaVariableIdentifier IXaCalculatedVariable.Identifier
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // The delegate re-enters this same property, so the validity check and
                    // forwarding below run wherever the invoker executes it; the local path is
                    // skipped because the marshalled result is returned at once.
                    STAInvoker.STACallWrapper<IXaVariableIdentifier> wrapper = () => (this as IXaCalculatedVariable).Identifier;
                    return m_STAInvoker.Call(wrapper);
                }

                // The using block disposes the flag on every exit path, including when the
                // COMException below is thrown.
                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        // The internal identifier is cast to IXaVariableIdentifier; an identifier
                        // of another type would make this cast throw InvalidCastException rather
                        // than the COMException.
                        return (IXaVariableIdentifier) (this as IXaVariableBaseInternal).Identifier;
                    }
                    throw new COMException("Object is invalid.");
                }
            }
        }

        /// <summary>
        /// Same marshal, check and forward sequence as Identifier, returning the variable type
        /// unchanged.
        /// </summary>
        VariableType IXaCalculatedVariable.Type
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<VariableType> wrapper = () => (this as IXaCalculatedVariable).Type;
                    return m_STAInvoker.Call(wrapper);
                }

                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        return (this as IXaVariableBaseInternal).Type;
                    }
                    throw new COMException("Object is invalid.");
                }
            }
        }

        /// <summary>
        /// Readable and writable: both accessors marshal the same way, and an invalid object is
        /// rejected before any value is read or written.
        /// </summary>
        object IXaCalculatedVariable.ValueSource
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<object> wrapper = () => (this as IXaCalculatedVariable).ValueSource;
                    return m_STAInvoker.Call(wrapper);
                }

                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        return (this as IXaVariableBaseInternal).ValueSource;
                    }
                    throw new COMException("Object is invalid.");
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // The setter returns nothing, so it uses the void wrapper and passes value to
                    // Call as the delegate's argument o.
                    STAInvoker.STACallWrapperVoid<object> wrapper = (object o) => { (this as IXaCalculatedVariable).ValueSource = o; };
                    m_STAInvoker.Call(wrapper, value);
                    // Returning here keeps the local assignment below from running a second time
                    // after the marshalled call.
                    return;
                }

                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        (this as IXaVariableBaseInternal).ValueSource = value;
                    }
                    else
                    {
                        // Unlike the getters, the setter needs an explicit else branch because a
                        // valid assignment does not return out of the block.
                        throw new COMException("Object is invalid.");
                    }
                }
            }
        }

        /// <summary>
        /// Converted-value counterpart of ValueSource, with the same marshalling, validity check
        /// and void-wrapper setter.
        /// </summary>
        object IXaCalculatedVariable.ValueConverted
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<object> wrapper = () => (this as IXaCalculatedVariable).ValueConverted;
                    return m_STAInvoker.Call(wrapper);
                }

                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        return (this as IXaVariableBaseInternal).ValueConverted;
                    }
                    throw new COMException("Object is invalid.");
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<object> wrapper = (object o) => { (this as IXaCalculatedVariable).ValueConverted = o; };
                    m_STAInvoker.Call(wrapper, value);
                    return;
                }

                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        (this as IXaVariableBaseInternal).ValueConverted = value;
                    }
                    else
                    {
                        throw new COMException("Object is invalid.");
                    }
                }
            }
        }

        /// <summary>
        /// IsWritable and IsReadable report access rights only for a valid object; an invalid
        /// object throws instead of returning false.
        /// </summary>
        bool IXaCalculatedVariable.IsWritable
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<bool> wrapper = () => (this as IXaCalculatedVariable).IsWritable;
                    return m_STAInvoker.Call(wrapper);
                }

                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        return (this as IXaVariableBaseInternal).IsWritable;
                    }
                    throw new COMException("Object is invalid.");
                }
            }
        }

        bool IXaCalculatedVariable.IsReadable
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<bool> wrapper = () => (this as IXaCalculatedVariable).IsReadable;
                    return m_STAInvoker.Call(wrapper);
                }

                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        return (this as IXaVariableBaseInternal).IsReadable;
                    }
                    throw new COMException("Object is invalid.");
                }
            }
        }


        #endregion
    }
}
