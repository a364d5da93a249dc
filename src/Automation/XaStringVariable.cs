/*
 * Exposes one string variable to COM automation clients, and each property access returns or
 * changes one attribute of that variable. Every accessor follows the same steps. If the invoker
 * reports that the call is on the wrong thread, the accessor hands a delegate that re-enters
 * itself to the invoker and returns its result. Otherwise it sets an automation flag for the
 * duration of the call, checks IsValid, and forwards to the matching member of the internal
 * base-variable interface, or throws a COMException when the object is invalid.
 */
using System;

using torneTec.ToolAutomation.ControlDeskNG;
using torneTec.Common.BasicVarDesc;
using System.Runtime.InteropServices;
using torneTec.Common.Automation;
using Internal = torneTec.ToolAutomation.ControlDeskNG.Internal;

namespace torneTec.VariablesManagementLibrary.Automation
{
    /// <summary>
    /// en:<para>String variable (automation). </para>
    ///    <para>Basic class for string variable (filevariables). Support string variable related automation interfaces.</para>
    /// </summary>
    [ComVisible(true), ClassInterface(ClassInterfaceType.None), ComDefaultInterface(typeof(IXaStringVariable))]
    public class XaStringVariable : XaBaseVariable, Internal.IXaStringVariableInternal, IXaStringVariable
    {
        /// <summary>
        /// One invoker per instance, shared by every accessor below; its InvokeRequired decides
        /// whether an access must be re-dispatched before doing any work.
        /// </summary>
        private STAInvoker m_STAInvoker = new STAInvoker();

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="varDescVariable">Variable, that is related to the automation object, XaStringVariable</param>
        public XaStringVariable(IVDVariable varDescVariable)
            : base(varDescVariable) 
        {
        }

        #region IXaStringVariable Members

        /// <summary>
        /// Explicit implementation, so COM clients and callers holding an IXaStringVariable reach
        /// it, but a plain XaStringVariable reference does not.
        /// </summary>
        IXaVariableIdentifier IXaStringVariable.Identifier
        {
            get
            {
                // When a hop is needed, nothing below runs in this call; validation and the base
                // lookup happen only in the call where InvokeRequired is false.
                if (m_STAInvoker.InvokeRequired)
                {
                    // The lambda reads this same property again through the interface, so the
                    // re-dispatched call takes the normal path below.
                    STAInvoker.STACallWrapper<IXaVariableIdentifier> del = () => ((IXaStringVariable)this).Identifier;
                    return m_STAInvoker.Call<IXaVariableIdentifier>(del);
                }

                // The using block disposes the flag on every exit, including when the COMException
                // is thrown.
                using (new AutomationFlag(true))
                {
                    // An invalid object does not fall back to a default value: every accessor
                    // throws a COMException with the same message.
                    if (this.IsValid)
                    {
                        // The internal identifier is cast to the public identifier interface; an
                        // object that does not implement it raises InvalidCastException instead of
                        // the COMException.
                        return (IXaVariableIdentifier)((Internal.IXaVariableBaseInternal)this).Identifier;
                    }
                    else
                        throw new COMException("Object is invalid.");
                }
            }
        }

        /// <summary>
        /// Same dispatch, flag and validity steps as Identifier, with the value returned uncast.
        /// </summary>
        VariableType IXaStringVariable.Type
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<VariableType> del = () => ((IXaStringVariable)this).Type;
                    return m_STAInvoker.Call<VariableType>(del);
                }

                using (new AutomationFlag(true))
                {
                    if (this.IsValid)
                    {
                        return ((Internal.IXaVariableBaseInternal)this).Type;
                    }
                    else
                        throw new COMException("Object is invalid.");
                }
            }
        }

        object IXaStringVariable.ValueSource
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<object> del = () => ((IXaStringVariable)this).ValueSource;
                    return m_STAInvoker.Call<object>(del);
                }

                using (new AutomationFlag(true))
                {
                    if (this.IsValid)
                    {
                        return ((Internal.IXaVariableBaseInternal)this).ValueSource;
                    }
                    else
                        throw new COMException("Object is invalid.");
                }
            }
            // The setter mirrors the getter but passes the new value into the invoker as an
            // argument instead of capturing it.
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // The void wrapper takes the value as its parameter, and Call receives value
                    // separately so that the delegate assigns exactly what the caller passed.
                    STAInvoker.STACallWrapperVoid<object> del = newValue => ((IXaStringVariable)this).ValueSource = newValue;
                    m_STAInvoker.Call<object>(del, value);
                    // Returns right after the dispatched assignment, so the value is not written a
                    // second time on the calling thread.
                    return;
                }

                using (new AutomationFlag(true))
                {
                    if (this.IsValid)
                    {
                        ((Internal.IXaVariableBaseInternal)this).ValueSource = value;
                    }
                    else
                        throw new COMException("Object is invalid.");
                }
            }
        }

        /// <summary>
        /// Converted counterpart of ValueSource; the same dispatch and validity rules apply to both
        /// its getter and setter.
        /// </summary>
        object IXaStringVariable.ValueConverted 
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<object> del = () => ((IXaStringVariable)this).ValueConverted;
                    return m_STAInvoker.Call<object>(del);
                }

                using (new AutomationFlag(true))
                {
                    if (this.IsValid)
                    {
                        return ((Internal.IXaVariableBaseInternal)this).ValueConverted;
                    }
                    else
                        throw new COMException("Object is invalid.");
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<object> del = newValue => ((IXaStringVariable)this).ValueConverted = newValue;
                    m_STAInvoker.Call<object>(del, value);
                    return;
                }

                using (new AutomationFlag(true))
                {
                    if (this.IsValid)
                    {
                        ((Internal.IXaVariableBaseInternal)this).ValueConverted = value;
                    }
                    else
                        throw new COMException("Object is invalid.");
                }
            }
        }

        /// <summary>
        /// Read-only through this interface; only the internal interface supplies the value.
        /// </summary>
        bool IXaStringVariable.IsWritable
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<bool> del = () => ((IXaStringVariable)this).IsWritable;
                    return m_STAInvoker.Call<bool>(del);
                }

                using (new AutomationFlag(true))
                {
                    if (this.IsValid)
                    {
                        return ((Internal.IXaVariableBaseInternal)this).IsWritable;
                    }
                    else
                        throw new COMException("Object is invalid.");
                }
            }
        }

        /// <summary>
        /// en:<para>Returns whether or not the variable is readable.</para>
        /// </summary>
        bool IXaStringVariable.IsReadable
        {
            // Follows the same pattern as IsWritable, including the COMException for an invalid
            // object.
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<bool> del = () => ((IXaStringVariable)this).IsReadable;
                    return m_STAInvoker.Call<bool>(del);
                }

                using (new AutomationFlag(true))
                {
                    if (this.IsValid)
                    {
                        return ((Internal.IXaVariableBaseInternal)this).IsReadable;
                    }
                    else
                        throw new COMException("Object is invalid.");
                }
            }
        }
        #endregion
    }
}
