/*
 * Exposes one part of a curve or map variable as a single array value for automation; the part is
 * chosen by the VariablePart given at construction. Reads fetch the whole source or converted
 * value store and return the value of the sub-store whose key name matches the part. Writes check
 * writability, build a configured value store, locate the same sub-store, require an array whose
 * length equals Size, and assign the array. They then drop every other sub-store and write the
 * reduced store back. The explicit IXaVectorVariable members re-dispatch through the STA invoker
 * when required, then check validity inside an AutomationFlag scope before delegating to the
 * internal interface.
 */
using System;
using torneTec.Common.Automation;
using torneTec.Common.BasicVarDesc;
using torneTec.ToolAutomation.ControlDeskNG;
using torneTec.ToolAutomation.ControlDeskNG.Internal;
using torneTec.ValueStoreKernelLib3;
using torneTec.VariablesManagementLibrary.Helpers;
using System.Runtime.InteropServices;

namespace torneTec.VariablesManagementLibrary.Automation
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IXaVectorVariable))]
    public class XaVectorVariable : XaBaseVariable, IXaVectorVariableInternal, IXaVectorVariable
    {
        /// <summary>
        /// Fixed at construction; it selects the sub-store key, the Size rule and, for curves, the
        /// writability rule.
        /// </summary>
        private VariablePart variablePart;
        private STAInvoker m_STAInvoker = new STAInvoker();

        public XaVectorVariable(IVDVariable variable, VariablePart varPart)
            : base(variable)
        {
            variablePart = varPart;
        }

        /// <summary>
        /// Both accessors go through GetSubValueStore, so the returned or assigned array covers
        /// only the selected part, never the whole curve or map.
        /// </summary>
        public override Object ValueConverted
        {
            get
            {
                EnsureIsReadable();
                IValueStore valSt = ReadConvertedValue();
                return GetSubValueStore(valSt).Value;
            }
            set
            {
                EnsureIsWritable();
                // A fresh configured store is built instead of reading the current one, and the
                // selected part's sub-store is then located in it.
                IValueStore valSt = CreateAndConfigureConvertedValueStoreObject();
                IValueStore subValSt = GetSubValueStore(valSt);
                // The size check runs before assignment, so a wrongly sized array fails with the
                // data-type error without touching the store.
                EnsureCorrectSize(value);
                // Any failure of the assignment, such as an element type the store rejects, is
                // reported as the same wrong-data-type ServiceException.
                try
                {
                    subValSt.Value = value;
                }
                catch (Exception)
                {
                    throw new ServiceException(Properties.Resources.ToolautomationErrorWrongDataType);
                }
                // Pruning runs after a successful assignment and before writing, so the written
                // store carries only the selected part.
                RemoveUnusedValueStoreParts(valSt);
                WriteConvertedValue(valSt);
            }
        }

        /// <summary>
        /// Mirrors ValueConverted for the source representation, with the same readability check,
        /// sub-store lookup, size check, pruning and write order.
        /// </summary>
        public override Object ValueSource
        {
            get
            {
                EnsureIsReadable();
                IValueStore valSt = ReadSourceValue();
                return GetSubValueStore(valSt).Value;
            }
            set
            {
                EnsureIsWritable();
                IValueStore valSt = CreateAndConfigureSourceValueStoreObject();
                IValueStore subValSt = GetSubValueStore(valSt);
                EnsureCorrectSize(value);
                try
                {
                    subValSt.Value = value;
                }
                catch (Exception)
                {
                    throw new ServiceException(Properties.Resources.ToolautomationErrorWrongDataType);
                }
                RemoveUnusedValueStoreParts(valSt);
                WriteSourceValue(valSt);
            }
        }

        /// <summary>
        /// Scans the sub-stores in collection order and returns the first whose in-process key name
        /// equals the part's key under an ordinal, case-sensitive comparison. Entries that are not
        /// both IValueStore and IValueStoreInProc are skipped. Returns null when ValueStores is not
        /// an IValueStores or nothing matches.
        /// </summary>
        private IValueStore GetSubValueStore(IValueStore mainValueStore)
        {
            IValueStore res = null;
            IValueStores vsStores = mainValueStore.ValueStores as IValueStores;
            if (vsStores != null)
            {
                // the correct key name depends on the selected VariablePart
                String keyName = VariablePartName();
                foreach (Object obj in vsStores)
                {
                    IValueStore valSt = obj as IValueStore;
                    if (valSt != null)
                    {
                        IValueStoreInProc valStInProc = obj as IValueStoreInProc;
                        if (valStInProc != null)
                        {
                            String name = valStInProc.KeyName as String;
                            if (name != null && string.CompareOrdinal(name, keyName) == 0)
                            {
                                res = valSt;
                                break;
                            }
                        }
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Maps the part to its sub-store key. Axis and XAxis share the X-axis key, so a curve axis
        /// and a map X axis are looked up under the same name, while FunctionValues uses the
        /// function-values key.
        /// </summary>
        private String VariablePartName()
        {
            String r = "";

            switch (variablePart)
            {
                case VariablePart.Axis:
                    r = "AXIS_PTS_X";
                    break;
                case VariablePart.XAxis:
                    r = "AXIS_PTS_X";
                    break;
                case VariablePart.YAxis:
                    r = "AXIS_PTS_Y";
                    break;
                case VariablePart.FunctionValues:
                    r = "FNC_VALUES";
                    break;
            }

            return r;
        }

        /// <summary>
        /// Uses the same matching rule as GetSubValueStore, then replaces the whole collection with
        /// just the matched entry under its own key; if nothing matches, the collection is left as
        /// it was.
        /// </summary>
        private void RemoveUnusedValueStoreParts(IValueStore mainValueStore)
        {
            IValueStores vsStores = mainValueStore.ValueStores as IValueStores;
            if (vsStores != null)
            {
                // the correct key name depends on the selected VariablePart
                String keyName = VariablePartName();
                foreach (Object obj in vsStores)
                {
                    IValueStore valSt = obj as IValueStore;
                    if (valSt != null)
                    {
                        IValueStoreInProc valStInProc = obj as IValueStoreInProc;
                        if (valStInProc != null)
                        {
                            String name = valStInProc.KeyName as String;
                            if (name != null && string.CompareOrdinal(name, keyName) == 0)
                            {
                                // The collection is modified here, so the loop must stop at once;
                                // enumerating further would walk a collection changed by Clear and
                                // Add.
                                vsStores.Clear();
                                vsStores.Add(name, valSt);
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Accepts only an Array whose total element count equals Size; a non-array value throws
        /// the same data-type error. With Size 8, an array of 8 passes and one of 7 throws; a
        /// 2-by-4 array also passes because Length counts every element.
        /// </summary>
        private void EnsureCorrectSize(Object value)
        {
            IXaVectorVariableInternal xaVecVar = this as IXaVectorVariableInternal;
            Array dimension = value as Array;
            if (dimension != null)
            {
                if (dimension.Length != xaVecVar.Size)
                {
                    throw new ServiceException(Properties.Resources.ToolautomationErrorWrongDataType);
                }
            }
            else
            {
                throw new torneTec.VariablesManagementLibrary.Helpers.ServiceException(Properties.Resources.ToolautomationErrorWrongDataType);
            }
        }

        #region IXaVectorVariableInternal Implementation

        /// <summary>
        /// Reads the maximum axis point count of the relevant axis. Axis and FunctionValues both
        /// use the curve's X axis, while XAxis and YAxis use the map's axes. If the variable is not
        /// the curve or map the part expects, the result stays 0, and then only an empty array
        /// passes EnsureCorrectSize.
        /// </summary>
        int IXaVectorVariableInternal.Size
        {
            get
            {
                int r = 0;

                switch (variablePart)
                {
                    case VariablePart.Axis:
                        IVDCurve curveAxis = VarDescVariable as IVDCurve;
                        if (curveAxis != null)
                        {
                            r = curveAxis.XAxis.MaximumNumberOfAxisPoints;
                        }
                        break;
                    case VariablePart.XAxis:
                        IVDMap mapXAxis = VarDescVariable as IVDMap;
                        if (mapXAxis != null)
                        {
                            r = mapXAxis.XAxis.MaximumNumberOfAxisPoints;
                        }
                        break;
                    case VariablePart.YAxis:
                        IVDMap mapYAxis = VarDescVariable as IVDMap;
                        if (mapYAxis != null)
                        {
                            r = mapYAxis.YAxis.MaximumNumberOfAxisPoints;
                        }
                        break;
                    case VariablePart.FunctionValues:
                        IVDCurve curveFunc = VarDescVariable as IVDCurve;
                        if (curveFunc != null)
                        {
                            r = curveFunc.XAxis.MaximumNumberOfAxisPoints;
                        }
                        break;

                }

                return r;
            }
        }

        #endregion
        /// <summary>
        /// A curve is writable only when the variable is an IVDCurve, the part is FunctionValues,
        /// and that part's own accessibility is not read-only; any other part of a curve fails.
        /// Other variable types use the variable's accessibility, where anything but read-only,
        /// including write-only, counts as writable.
        /// </summary>
        private void EnsureIsWritable()
        {
            Boolean isWritable = false;

            switch (Type)
            {
                case VariableType.xaCurve:
                    IVDCurve curve = VarDescVariable as IVDCurve;
                    if (curve != null)
                    {
                        switch (variablePart)
                        {
                            case VariablePart.FunctionValues:
                                isWritable = curve.FunctionValues.Accessibility != VDAccessibilityConstants.xaReadOnly;
                                break;
                        }
                    }
                    break;
                default:
                    isWritable = VarDescVariable.Accessibility != VDAccessibilityConstants.xaReadOnly;
                    break;
            }

            if (!isWritable)
            {
                throw new ServiceException(Properties.Resources.ToolautomationErrorVariableNotWritable);
            }
        }

        #region IXaVectorVariable Implementation

        Object IXaVectorVariable.ValueSource
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // Re-enters this getter through the invoker, so the readability check and the
                    // read run inside the invoked call rather than on the calling thread.
                    STAInvoker.STACallWrapper<object> valueGetter = () => ((IXaVectorVariable)this).ValueSource;
                    return m_STAInvoker.Call(valueGetter);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            return ((IXaVectorVariableInternal)this).ValueSource;
                        }
                        else
                        {
                            throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                        }
                    }
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // The setter wrapper takes the new value as an argument and passes it back
                    // into this same setter through the invoker.
                    STAInvoker.STACallWrapperVoid<object> valueSetter = (object newValue) => ((IXaVectorVariable)this).ValueSource = newValue;
                    m_STAInvoker.Call(valueSetter, value);
                }
                else
                {
                    // The flag scope spans the validity check and the internal interface's setter,
                    // and it is disposed even when that setter throws.
                    using (new AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            ((IXaVectorVariableInternal)this).ValueSource = value;
                        }
                        else
                        {
                            throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        Object IXaVectorVariable.ValueConverted
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // Same re-dispatch as ValueSource, for the converted representation.
                    STAInvoker.STACallWrapper<object> valueGetter = () => ((IXaVectorVariable)this).ValueConverted;
                    return m_STAInvoker.Call(valueGetter);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            return ((IXaVectorVariableInternal)this).ValueConverted;
                        }
                        else
                        {
                            throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                        }
                    }
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // Forwards the value through the invoker in the same way as the ValueSource
                    // setter.
                    STAInvoker.STACallWrapperVoid<object> valueSetter = (object newValue) => ((IXaVectorVariable)this).ValueConverted = newValue;
                    m_STAInvoker.Call(valueSetter, value);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            ((IXaVectorVariableInternal)this).ValueConverted = value;
                        }
                        else
                        {
                            throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        int IXaVectorVariable.Size
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // Re-dispatched like the value members; the result is the axis point count, or
                    // 0 when the variable type does not fit the part.
                    STAInvoker.STACallWrapper<int> valueGetter = () => ((IXaVectorVariable)this).Size;
                    return m_STAInvoker.Call(valueGetter);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            return ((IXaVectorVariableInternal)this).Size;
                        }
                        else
                        {
                            throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                        }
                    }
                }
            }
        }
        #endregion
    }
}
