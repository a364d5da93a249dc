/*
 * Exposes a measurement variable to COM automation clients through an explicit implementation of
 * IXaMeasurementVariable, whose members forward to the matching IXaVariableBaseInternal member of
 * this same object. Every accessor first asks m_STAInvoker whether the call must be redirected,
 * and if so it repeats itself through m_STAInvoker and hands back that result. Otherwise it opens
 * an AutomationFlag scope and checks IsValid. It then either forwards the read or write, or throws
 * a COMException with the message "Object is invalid.".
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
    /// ClassInterfaceType.None stops COM from generating a class interface, so COM clients reach
    /// the object only through its interfaces, and IXaMeasurementVariable is the one they get by
    /// default.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.ComDefaultInterface(typeof(torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementVariable))]
    public class XaMeasurementVariable : XaBaseVariable, IXaMeasurementVariableInternal
    {
        #region Variables

        /// <summary>
        /// Each variable owns its own invoker, and every accessor below consults it before touching
        /// the underlying variable.
        /// </summary>
        private STAInvoker m_STAInvoker = new STAInvoker();
        #endregion

        /// <summary>
        /// XaMeasurementVariable Constructor.
        /// </summary>
        /// <param name="varDescVariable">IVDVariable object.</param>
        public XaMeasurementVariable(IVDVariable varDescVariable)
            : base(varDescVariable)
        {
            
        }

        #region IXaMeasurementVariable Member

        /// <summary>
        /// Identifier property.
        /// </summary>
        IXaVariableIdentifier IXaMeasurementVariable.Identifier
        {
            get
            {
                // When redirection is needed, the lambda calls this same getter again through the
                // interface cast, so the validity check and the forwarding run inside the call
                // issued by m_STAInvoker, and this call only returns its result.
                if (m_STAInvoker.InvokeRequired)
                    return m_STAInvoker.Call(new STAInvoker.STACallWrapper<IXaVariableIdentifier>(() =>
                        ((IXaMeasurementVariable)this).Identifier));

                // The flag object is disposed when the block exits, whether a value is returned or
                // the COMException is thrown, so its scope covers exactly the validity check and
                // the forwarded call.
                using (new AutomationFlag(true))
                {
                    // Validity is checked on every access, not once, so an object that becomes
                    // invalid later makes each later call fail; COM clients see the COMException
                    // as a failed HRESULT.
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
        VariableType IXaMeasurementVariable.Type
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                    return m_STAInvoker.Call(new STAInvoker.STACallWrapper<VariableType>(() =>
                        ((IXaMeasurementVariable)this).Type));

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
        object IXaMeasurementVariable.ValueSource
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                    return m_STAInvoker.Call(new STAInvoker.STACallWrapper<object>(() =>
                        ((IXaMeasurementVariable)this).ValueSource));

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
                    // The new value travels as the wrapper's argument x and is assigned again
                    // through the interface property inside the lambda.
                    m_STAInvoker.Call(new STAInvoker.STACallWrapperVoid<object>((x) =>
                        ((IXaMeasurementVariable)this).ValueSource = x), value);
                    // Without this return the setter would fall through and write the value a
                    // second time on the current thread.
                    return;
                }
                using (new AutomationFlag(true))
                {
                    // No conversion or range check happens here; the object is passed unchanged to
                    // the internal ValueSource setter.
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
        object IXaMeasurementVariable.ValueConverted
        {
            get
            {
                // Same redirection as ValueSource, but reads the converted value instead of the
                // source value.
                if (m_STAInvoker.InvokeRequired)
                    return m_STAInvoker.Call(new STAInvoker.STACallWrapper<object>(() =>
                        ((IXaMeasurementVariable)this).ValueConverted));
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
                    // Mirrors the ValueSource setter: redirect, then return so the write happens
                    // only once.
                    m_STAInvoker.Call(new STAInvoker.STACallWrapperVoid<object>((x) =>
                        ((IXaMeasurementVariable)this).ValueConverted = x), value);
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
        bool IXaMeasurementVariable.IsWritable
        {
            get
            {
                // IsWritable and IsReadable have only getters here, so COM clients can query these
                // flags but cannot change them through this interface.
                if (m_STAInvoker.InvokeRequired)
                    return m_STAInvoker.Call(new STAInvoker.STACallWrapper<bool>(() =>
                        ((IXaMeasurementVariable)this).IsWritable));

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
        bool IXaMeasurementVariable.IsReadable
        {
            get
            {
                // Same pattern as IsWritable; an invalid object throws rather than returning
                // false.
                if (m_STAInvoker.InvokeRequired)
                    return m_STAInvoker.Call(new STAInvoker.STACallWrapper<bool>(() =>
                        ((IXaMeasurementVariable)this).IsReadable));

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
