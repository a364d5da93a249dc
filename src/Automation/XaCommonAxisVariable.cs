/*
 * Exposes an axis variable to COM automation clients through IXaCommonAxisVariable and reports its
 * axis type as AxisType.Common. Every interface accessor follows one pattern. If the instance's
 * STAInvoker reports that an invoke is required, the accessor builds a delegate to itself by name
 * and hands it to the invoker. Otherwise it sets an AutomationFlag for the call, checks IsValid
 * and forwards to the matching internal interface member, throwing COMException when the object is
 * invalid. ValueSource and ValueConverted can also be written through the same pattern.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using torneTec.Common.Automation;
using torneTec.Common.BasicVarDesc;
using torneTec.Common.DataTypes;
using torneTec.ToolAutomation.ControlDeskNG;
using torneTec.ToolAutomation.ControlDeskNG.Internal;

namespace torneTec.VariablesManagementLibrary.Automation
{

    /// <summary>
    /// With no generated class interface, COM clients reach this object through
    /// IXaCommonAxisVariable, which is marked as its default interface.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IXaCommonAxisVariable))]
    [ComVisible(true)]
    public class XaCommonAxisVariable : XaAxis, IXaCommonAxisVariableInternal, IXaCommonAxisVariable
    {
        /// <summary>
        /// One invoker per instance, created with the object and shared by every accessor below.
        /// </summary>
        private STAInvoker m_STAInvoker = new STAInvoker();

        #region Constructor
        public XaCommonAxisVariable(IVDAxis varDescAxis)
            : base(varDescAxis)
        {
        }
        #endregion

        #region IXaAxisBaseInternal

        /// <summary>
        /// Fixed for this class, whatever axis description is passed in.
        /// </summary>
        public override AxisType AxisType
        {
            get
            {
                return AxisType.Common;
            }
        }

        #endregion

        #region IXaCommonAxisVariable Members

        AxisType IXaCommonAxisVariable.AxisType
        {
            [ComVisible(false)]
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // The string must match the explicit accessor's name exactly, with the
                    // namespace, interface and get_ prefix. If the interface, its namespace or the
                    // property is renamed without updating the string, Delegate.CreateDelegate
                    // throws ArgumentException when this branch runs.
                    STAInvoker.STACallWrapper<AxisType> wrapper = (STAInvoker.STACallWrapper<AxisType>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<AxisType>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaCommonAxisVariable.get_AxisType");
                    // The delegate targets this same accessor, and its result is returned
                    // unchanged.
                    return m_STAInvoker.Call<AxisType>(wrapper);
                }
                // The using block disposes the flag on every exit, including when the COMException
                // below is thrown.
                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        return ((IXaAxisBaseInternal)this).AxisType;
                    }
                    // Reached only when IsValid is false; COM clients see this as a failed call.
                    throw new COMException("Object is invalid.");
                }
            }
        }

        int IXaCommonAxisVariable.Size
        {
            [ComVisible(false)]
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<System.Int32> wrapper = (STAInvoker.STACallWrapper<System.Int32>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<System.Int32>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaCommonAxisVariable.get_Size");
                    return m_STAInvoker.Call<System.Int32>(wrapper);
                }
                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        // Size is read through the axis interface, while Identifier, Type and the
                        // value members go through the variable interface.
                        return ((IXaAxisBaseInternal)this).Size;
                    }
                    throw new COMException("Object is invalid.");
                }
            }
        }

        IXaVariableIdentifier IXaCommonAxisVariable.Identifier
        {
            [ComVisible(false)]
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<IXaVariableIdentifier> wrapper = (STAInvoker.STACallWrapper<IXaVariableIdentifier>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<IXaVariableIdentifier>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaCommonAxisVariable.get_Identifier");
                    return m_STAInvoker.Call<IXaVariableIdentifier>(wrapper);
                }
                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        // The internal Identifier is cast to the public IXaVariableIdentifier so
                        // that COM clients get the automation interface. The cast throws
                        // InvalidCastException if the returned object does not implement it.
                        return (IXaVariableIdentifier)((IXaVariableBaseInternal) this).Identifier;
                    }
                    throw new COMException("Object is invalid.");
                }
            }
        }

        VariableType IXaCommonAxisVariable.Type
        {
            [ComVisible(false)]
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<VariableType> wrapper = (STAInvoker.STACallWrapper<VariableType>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<VariableType>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaCommonAxisVariable.get_Type");
                    return m_STAInvoker.Call<VariableType>(wrapper);
                }
                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        return ((IXaVariableBaseInternal)this).Type;
                    }
                    throw new COMException("Object is invalid.");
                }
            }
        }

        object IXaCommonAxisVariable.ValueSource
        {
            [ComVisible(false)]
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<object> wrapper = (STAInvoker.STACallWrapper<object>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<object>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaCommonAxisVariable.get_ValueSource");
                    return m_STAInvoker.Call<object>(wrapper);
                }
                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        return ((IXaVariableBaseInternal)this).ValueSource;
                    }
                    throw new COMException("Object is invalid.");
                }
            }

            [ComVisible(false)]
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // Setters use the void wrapper, which passes value on as the argument of the
                    // invoked set_ accessor.
                    STAInvoker.STACallWrapperVoid<object> wrapper = (STAInvoker.STACallWrapperVoid<object>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid<object>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaCommonAxisVariable.set_ValueSource");
                    m_STAInvoker.Call(wrapper, value);
                    // Returning here keeps the assignment from also running on the current path,
                    // which would write the value twice.
                    return;
                }
                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        ((IXaVariableBaseInternal)this).ValueSource = value;
                    }
                    else
                    {
                        // On an invalid object the assignment is dropped and the caller gets this
                        // exception instead.
                        throw new COMException("Object is invalid.");
                    }
                }
            }
        }

        object IXaCommonAxisVariable.ValueConverted
        {
            [ComVisible(false)]
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // The get and set of ValueConverted are separate calls, and each decides on
                    // its own whether to route through the invoker.
                    STAInvoker.STACallWrapper<object> wrapper = (STAInvoker.STACallWrapper<object>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<object>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaCommonAxisVariable.get_ValueConverted");
                    return m_STAInvoker.Call<object>(wrapper);
                }
                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        return ((IXaVariableBaseInternal)this).ValueConverted;
                    }
                    throw new COMException("Object is invalid.");
                }
            }

            [ComVisible(false)]
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // This string names set_ValueConverted. Reusing the ValueSource line unchanged
                    // would bind to the other property and write the wrong value.
                    STAInvoker.STACallWrapperVoid<object> wrapper = (STAInvoker.STACallWrapperVoid<object>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid<object>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaCommonAxisVariable.set_ValueConverted");
                    m_STAInvoker.Call(wrapper, value);
                    return;
                }
                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        ((IXaVariableBaseInternal)this).ValueConverted = value;
                    }
                    else
                    {
                        throw new COMException("Object is invalid.");
                    }
                }
            }
        }

        bool IXaCommonAxisVariable.IsWritable
        {
            [ComVisible(false)]
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<System.Boolean> wrapper = (STAInvoker.STACallWrapper<System.Boolean>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<System.Boolean>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaCommonAxisVariable.get_IsWritable");
                    return m_STAInvoker.Call<System.Boolean>(wrapper);
                }
                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        // Whatever the internal interface reports is returned, with no further
                        // rule applied on the automation side.
                        return ((IXaVariableBaseInternal)this).IsWritable;
                    }
                    throw new COMException("Object is invalid.");
                }
            }
        }

        bool IXaCommonAxisVariable.IsReadable
        {
            [ComVisible(false)]
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<System.Boolean> wrapper = (STAInvoker.STACallWrapper<System.Boolean>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<System.Boolean>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaCommonAxisVariable.get_IsReadable");
                    return m_STAInvoker.Call<System.Boolean>(wrapper);
                }
                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        return ((IXaVariableBaseInternal)this).IsReadable;
                    }
                    throw new COMException("Object is invalid.");
                }
            }
        }
        #endregion
    }
}
