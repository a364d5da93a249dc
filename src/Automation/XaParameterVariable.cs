/*
 * Exposes a parameter variable to COM automation through an explicit implementation of
 * IXaParameterVariable, whose properties are reachable only through that interface. Each getter
 * and setter follows one fixed order. It first asks m_STAInvoker whether redirection is required,
 * and if so re-enters itself through the invoker and returns. Otherwise it opens an AutomationFlag
 * scope and checks IsValid. Then it either forwards to the matching IXaVariableBaseInternal member
 * or throws a COMException reading "Object is invalid.".
 */
using torneTec.Common.Automation;
using torneTec.Common.BasicVarDesc;
using torneTec.Common.UnitsAndConverters.BasicUC;
using torneTec.CmnDSErrorServicesInterfacesLib;
using torneTec.ToolAutomation.ControlDeskNG;
using torneTec.ToolAutomation.ControlDeskNG.Internal;
using torneTec.VariablesManagementLibrary.Helpers;
using System;
using torneTec.Common.UnitsAndConverters.ScaleConverters;
using System.Windows.Threading;
using System.Windows;
using System.Windows.Controls;
using torneTec.VariablesManagementLibrary.Properties;
using System.Windows.Forms;

namespace torneTec.VariablesManagementLibrary.Automation
{
    /// <summary>
    /// With ClassInterfaceType.None no class interface is generated, so COM clients work through
    /// the declared interfaces, defaulting to IXaParameterVariable.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.ComDefaultInterface(typeof(torneTec.ToolAutomation.ControlDeskNG.IXaParameterVariable))]
    public class XaParameterVariable : XaBaseVariable, IXaParameterVariableInternal
    {
        #region Variables

        /// <summary>
        /// Created once per object and shared by all of its accessors to decide whether a call has
        /// to be redirected.
        /// </summary>
        private STAInvoker m_STAInvoker = new STAInvoker();
        #endregion

        /// <summary>
        /// XaParameterVariable Constructor.
        /// </summary>
        /// <param name="varDescVariable">IVDVariable object.</param>
        public XaParameterVariable(IVDVariable varDescVariable)
            : base(varDescVariable)
        {
            
        }

        #region IXaParameterVariable Member

        /// <summary>
        /// Identifier property.
        /// </summary>
        IXaVariableIdentifier IXaParameterVariable.Identifier
        {
            get
            {
                // The wrapped lambda re-reads Identifier through the interface, so the actual
                // check and read happen in the call made by m_STAInvoker; this call just passes
                // its result back.
                if (m_STAInvoker.InvokeRequired)
                    return m_STAInvoker.Call(new STAInvoker.STACallWrapper<IXaVariableIdentifier>(() =>
                        ((IXaParameterVariable)this).Identifier));

                // Disposing the flag at the end of the using block happens on both the return path
                // and the throw path.
                using (new AutomationFlag(true))
                {
                    // An invalid object never yields a value; the caller always gets a
                    // COMException instead.
                    if (IsValid)
                        return ((IXaVariableBaseInternal)this).Identifier;
                    else
                        throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                }
            }
        }

        /// <summary>
        /// Type property.
        /// </summary>
        VariableType IXaParameterVariable.Type
        {
            get
            {
                // The Type getter redirects exactly like Identifier, returning the VariableType
                // produced by the redirected call.
                if (m_STAInvoker.InvokeRequired)
                    return m_STAInvoker.Call(new STAInvoker.STACallWrapper<VariableType>(() =>
                        ((IXaParameterVariable)this).Type));

                using (new AutomationFlag(true))
                {
                    if (IsValid)
                        return ((IXaVariableBaseInternal)this).Type;
                    else
                        throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                }
            }
        }

        /// <summary>
        /// ValueSource property.
        /// </summary>
        object IXaParameterVariable.ValueSource
        {
            get
            {
                // Reading the source value follows the same redirect, scope and validity steps as
                // the other getters.
                if (m_STAInvoker.InvokeRequired)
                    return m_STAInvoker.Call(new STAInvoker.STACallWrapper<object>(() =>
                        ((IXaParameterVariable)this).ValueSource));

                using (new AutomationFlag(true))
                {
                    if (IsValid)
                        return ((IXaVariableBaseInternal)this).ValueSource;
                    else
                        throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // The incoming value is handed to m_STAInvoker as the argument x and set again
                    // through the interface inside the lambda.
                    m_STAInvoker.Call(new STAInvoker.STACallWrapperVoid<object>((x) =>
                        ((IXaParameterVariable)this).ValueSource = x), value);
                    // Returning here keeps the setter from continuing and assigning the value a
                    // second time on the current thread.
                    return;
                }
                using (new AutomationFlag(true))
                {
                    // The value goes through as a plain object; any type handling is left to the
                    // internal ValueSource setter.
                    if (IsValid)
                        ((IXaVariableBaseInternal)this).ValueSource = value;
                    else
                        throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                }
            }
        }

        /// <summary>
        /// ValueConverted property.
        /// </summary>
        object IXaParameterVariable.ValueConverted
        {
            get
            {
                // Converted-value access uses the same steps as ValueSource, forwarding to the
                // internal ValueConverted member.
                if (m_STAInvoker.InvokeRequired)
                    return m_STAInvoker.Call(new STAInvoker.STACallWrapper<object>(() =>
                        ((IXaParameterVariable)this).ValueConverted));

                using (new AutomationFlag(true))
                {
                    if (IsValid)
                        return ((IXaVariableBaseInternal)this).ValueConverted;
                    else
                        throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // Same two-step write as ValueSource: redirect with the value as argument,
                    // then return.
                    m_STAInvoker.Call(new STAInvoker.STACallWrapperVoid<object>((x) =>
                        ((IXaParameterVariable)this).ValueConverted = x), value);
                    return;
                }
                using (new AutomationFlag(true))
                {
                    if (IsValid)
                        ((IXaVariableBaseInternal)this).ValueConverted = value;
                    else
                        throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                }
            }
        }

        /// <summary>
        /// IsWritable property.
        /// </summary>
        bool IXaParameterVariable.IsWritable
        {
            get
            {
                // Only getters exist for IsWritable and IsReadable, so these flags are read-only
                // for COM clients.
                if (m_STAInvoker.InvokeRequired)
                    return m_STAInvoker.Call(new STAInvoker.STACallWrapper<bool>(() =>
                        ((IXaParameterVariable)this).IsWritable));

                using (new AutomationFlag(true))
                {
                    if (IsValid)
                        return ((IXaVariableBaseInternal)this).IsWritable;
                    else
                        throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                }
            }
        }

        /// <summary>
        /// IsReadable property.
        /// </summary>
        bool IXaParameterVariable.IsReadable
        {
            get
            {
                // For an invalid object this throws rather than reporting false.
                if (m_STAInvoker.InvokeRequired)
                    return m_STAInvoker.Call(new STAInvoker.STACallWrapper<bool>(() =>
                        ((IXaParameterVariable)this).IsReadable));

                using (new AutomationFlag(true))
                {
                    if (IsValid)
                        return ((IXaVariableBaseInternal)this).IsReadable;
                    else
                        throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                }
            }
        }
        #endregion

    }
}
