/*
 * Wraps one axis of a variable as a COM automation object whose axis type is fixed. The
 * constructor stores the supplied VarDesc axis. The internal value getters use it to pick this
 * axis's data out of the variable's value, and XaAxis.Size prefers it when computing the size. The
 * public IXaFixedAxis members first marshal through m_STAInvoker if required. They then check
 * IsValid inside an AutomationFlag scope and forward to the internal implementation, throwing
 * COMException("Object is invalid.") otherwise.
 */
using System;
using System.Runtime.InteropServices;
using torneTec.Common.Automation;
using torneTec.Common.BasicVarDesc;
using torneTec.ToolAutomation.ControlDeskNG;
using torneTec.ToolAutomation.ControlDeskNG.Internal;
using torneTec.VariablesManagementLibrary.Properties;
using IXaFixedAxis = torneTec.ToolAutomation.ControlDeskNG.IXaFixedAxis;

namespace torneTec.VariablesManagementLibrary.Automation
{
    /// <summary>
    /// Automation object for a fixed axis.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof (IXaFixedAxis))]
    [ComVisible(true)]
    public class XaFixedAxis : XaAxis, IXaFixedAxisInternal, IXaFixedAxis
    {
        /// <summary>
        /// Each instance holds its own invoker, used only by the IXaFixedAxis members; the internal
        /// getters do no marshalling themselves.
        /// </summary>
        private readonly STAInvoker m_STAInvoker = new STAInvoker();

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="varDescVariable">VarDesc variable object.</param>
        /// <param name="varDescAxis">VarDesc variable axis object.</param>
        public XaFixedAxis(IVDVariable varDescVariable, IVDAxis varDescAxis) : base(varDescVariable)
        {
            // May be null. The value getters then return the whole value as read, and Size falls
            // back to reading the variable as an axis or curve, or 0.
            VarDescAxis = varDescAxis;
        }

        /// <summary>
        /// Defines the type of the axis.
        /// </summary>
        public override AxisType AxisType
        {
            // Constant for every instance, whatever the wrapped axis is.
            get { return AxisType.VARIABLE_GRID_AXIS_FIXED; }
        }

        #region IXaFixedAxis Members

        /// <summary>
        /// Returns the converted axis value.
        /// </summary>
        object IXaFixedAxisInternal.ValueConverted
        {
            get
            {
                // Readability is enforced before any value is read.
                EnsureIsReadable();

                object value = ReadConvertedValue().Value;

                if (VarDescAxis != null)
                {
                    // The axis kind selects which element of the read value holds this axis:
                    // element 0 for a common or rescale axis, element 1 for a vertical curve. For
                    // example, with VarDescAxis.Type equal to VAR_VERTICAL_CURVE the value becomes
                    // ArrayItem(1, value). Any other type leaves the value as read.
                    switch (VarDescAxis.Type)
                    {
                        case VDVariableTypeConstants.VAR_COMMON_AXIS:
                            value = ArrayItem(0, value);
                            break;
                        case VDVariableTypeConstants.VAR_RESCALE_AXIS:
                            value = ArrayItem(0, value);
                            break;
                        case VDVariableTypeConstants.VAR_VERTICAL_CURVE:
                            value = ArrayItem(1, value);
                            break;
                    }
                }

                // Applied on every path, whether or not an element was selected above.
                ConvertToArray(ref value);

                return value;
            }
        }

        /// <summary>
        /// Returns the source axis value.
        /// </summary>
        object IXaFixedAxisInternal.ValueSource
        {
            get
            {
                // Same steps as the converted getter, but starting from the source value.
                EnsureIsReadable();

                object value = ReadSourceValue().Value;

                if (VarDescAxis != null)
                {
                    switch (VarDescAxis.Type)
                    {
                        case VDVariableTypeConstants.VAR_COMMON_AXIS:
                            value = ArrayItem(0, value);
                            break;
                        case VDVariableTypeConstants.VAR_RESCALE_AXIS:
                            value = ArrayItem(0, value);
                            break;
                        case VDVariableTypeConstants.VAR_VERTICAL_CURVE:
                            value = ArrayItem(1, value);
                            break;
                    }
                }

                ConvertToArray(ref value);

                return value;
            }
        }

        /// <summary>
        /// Returns the converted axis value.
        /// </summary>
        object IXaFixedAxis.ValueConverted
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // Marshalled re-entry of this same property; its result is returned without
                    // running the local path.
                    STAInvoker.STACallWrapper<object> wrapper = () => (this as IXaFixedAxis).ValueConverted;
                    return m_STAInvoker.Call(wrapper);
                }

                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        // Forwards to the internal getter above, which does the readability check
                        // and element selection.
                        return (this as IXaFixedAxisInternal).ValueConverted;
                    }
                    throw new COMException("Object is invalid.");
                }
            }
        }

        /// <summary>
        /// Defines the type of the axis.
        /// </summary>
        AxisType IXaFixedAxis.AxisType
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<AxisType> wrapper = () => (this as IXaFixedAxis).AxisType;
                    return m_STAInvoker.Call(wrapper);
                }

                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        return (this as IXaAxisBaseInternal).AxisType;
                    }
                    throw new COMException("Object is invalid.");
                }
            }
        }

        /// <summary>
        /// Returns the source axis value.
        /// </summary>
        object IXaFixedAxis.ValueSource
        {
            // Source-value counterpart of ValueConverted, with the same marshalling and validity
            // check.
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<object> wrapper = () => (this as IXaFixedAxis).ValueSource;
                    return m_STAInvoker.Call(wrapper);
                }

                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        return (this as IXaFixedAxisInternal).ValueSource;
                    }
                    throw new COMException("Object is invalid.");
                }
            }
        }

        /// <summary>
        /// Returns the size of the axis.
        /// </summary>
        int IXaFixedAxis.Size
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<int> wrapper = () => (this as IXaFixedAxis).Size;
                    return m_STAInvoker.Call(wrapper);
                }

                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        // Size is the maximum number of axis points, not the length of the value
                        // the getters return. When VarDescAxis is null, XaAxis.Size reads it from
                        // the variable as an axis or from a curve's X axis, and otherwise yields
                        // 0.
                        return (this as IXaAxisBaseInternal).Size;
                    }
                    throw new COMException("Object is invalid.");
                }
            }
        }

        #endregion
    }
}
