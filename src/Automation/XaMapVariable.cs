/*
 * Wraps a map variable descriptor for COM automation clients, exposing its value in source and
 * converted form, its x and y axes and its function values. Reads fetch a value store, pick out
 * the child stores keyed "FNC_VALUES", "AXIS_PTS_X" and "AXIS_PTS_Y", and reshape the flat
 * function values into a two-dimensional array returned as a three-element array of x axis, y axis
 * and matrix. Writes check writability, create a value store and reshape the client's input into a
 * 3- or 5-element array, chosen by the length of the array already held in that store, before
 * writing it. Each public IXaMapVariable member first re-dispatches through STAInvoker when
 * required, then opens an AutomationFlag scope, checks IsValid and forwards to an internal
 * interface member. Axis and matrix wrappers are built on first use and cached on the instance.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;

using torneTec.Common.Automation;

using torneTec.Common.BasicVarDesc;
using torneTec.Common.VariableServices;
using torneTec.Common.VariableServicesInterfaces;
using torneTec.ValueStoreKernelLib3;
using torneTec.ToolAutomation.ControlDeskNG;
using torneTec.ToolAutomation.ControlDeskNG.Internal;
using torneTec.VariablesManagementLibrary.Helpers;

namespace torneTec.VariablesManagementLibrary.Automation
{
    /// <summary>        
    /// Class to provide functionality for checking if there is a fixed axis(IVDFixedAxis), shared
    /// axis(IVDSharedAxis) or a standard axis(IVDStandardAxis) in the map variable.
    /// </summary>                
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IXaMapVariable))]
    public class XaMapVariable : XaBaseVariable, IXaMapVariableInternal,  IXaMapVariable
    {
        /// <summary>
        /// Cached x axis wrapper; stays null while the variable is not an IVDMap or has no matching
        /// axis, so the lookup is repeated on every later read until it succeeds.
        /// </summary>
        object xaxisObject;

        /// <summary>
        /// Cached y axis wrapper, built and retried under the same rules as the x axis cache.
        /// </summary>
        object yaxisObject;

        /// <summary>
        /// Matrix wrapper over the same variable descriptor, created on the first FunctionValues
        /// read and reused afterwards.
        /// </summary>
        IXaMatrixVariableInternal functionValuesMatrix;

        /// <summary>
        /// Per-instance invoker consulted by every public interface member to decide whether the
        /// call must be re-dispatched before running.
        /// </summary>
        STAInvoker m_STAInvoker = new STAInvoker();

        /// <summary>
        /// Constructor of class XaMapVariable.
        /// </summary>
        /// <param name="variable">The map variable that this class wraps.</param>
        public XaMapVariable(IVDVariable variable)
            : base(variable)
        {

        }

        public override object ValueConverted
        {
            get
            {
                // The result is whatever CorrectOutgoingValue builds: a three-element array when
                // function values exist, the store's raw value when a dimension is zero, or null
                // when the function store is absent or not an array.
                IValueStore valueStoreIn = ReadConvertedValue();
                return CorrectOutgoingValue(valueStoreIn);
            }
            set
            {
                // Writability is checked before any value store is created or written.
                EnsureIsWritable();

                // The new store's existing Value array decides in SetValue whether the input is
                // laid out as three or five elements.
                IValueStore valueStoreIn = CreateAndConfigureConvertedValueStoreObject();
                SetValue(ref valueStoreIn, value);
                WriteConvertedValue(valueStoreIn);
            }
        }

        /// <summary>
        /// Gets the function values of the map variable.
        /// </summary>
        /// <value>The matrix variable that encapsulates the function values of the map variable.</value>
        IXaMatrixVariableInternal IXaMapVariableInternal.FunctionValues
        {
            get
            {
                if (functionValuesMatrix == null)
                {
                    // Built only once; later reads return this same instance, which the public
                    // FunctionValues getter also casts to its public interface.
                    functionValuesMatrix = new XaMatrixVariable(this.VarDescVariable);
                }
                return functionValuesMatrix;
            }
        }

        /// <summary>
        /// Gets or sets the source value of the map variable.
        /// </summary>
        /// <value>An object that holds the x axis values, the y axis values and the function values (formatted as a two-dimensional array).</value>
        public override object ValueSource
        {
            get
            {
                // Reshaped exactly like the converted value, so both forms share one layout for
                // clients.
                IValueStore valueStoreIn = ReadSourceValue();
                return CorrectOutgoingValue(valueStoreIn);
            }
            set
            {
                EnsureIsWritable();

                IValueStore valueStoreIn = CreateAndConfigureSourceValueStoreObject();
                SetValue(ref valueStoreIn, value);
                WriteSourceValue(valueStoreIn);
            }
        }

        object IXaMapVariableInternal.XAxis
        {
            get
            {
                // Only built while the cache is empty; once a wrapper exists, the descriptor is
                // not inspected again.
                if (xaxisObject == null)
                {
                    IVDMap varMap = this.VarDescVariable as IVDMap;
                    if (varMap != null)
                    {
                        IVDAxis axis = varMap.XAxis;
                        if (axis != null)
                        {
                            // The axis is tested against all three kinds; if it implemented more
                            // than one, the later assignment wins, so standard overrides shared
                            // and shared overrides fixed. If it matches none, the cache stays
                            // null.
                            IVDFixedAxis fAxis = axis as IVDFixedAxis;
                            IVDSharedAxis sAxis = axis as IVDSharedAxis;
                            IVDStandardAxis stdAxis = axis as IVDStandardAxis;

                            if (fAxis != null)
                                xaxisObject = new XaFixedAxis(this.VarDescVariable, axis);

                            // Unlike the fixed and standard wrappers, the shared axis wrapper
                            // receives only the axis, not the owning variable.
                            if (sAxis != null)
                                xaxisObject = new XaCommonAxisVariable(axis);

                            if (stdAxis != null)
                                xaxisObject = new XaStandardAxis(axis, this.VarDescVariable);
                        }
                    }
                }

                return xaxisObject;
            }    
        }

        object IXaMapVariableInternal.YAxis
        {
            get
            {
                // Same lazy build as the x axis, reading the map's YAxis instead.
                if (yaxisObject == null)
                {
                    IVDMap varMap = this.VarDescVariable as IVDMap;
                    if (varMap != null)
                    {
                        IVDAxis axis = varMap.YAxis;
                        if (axis != null)
                        {
                            IVDFixedAxis fAxis = axis as IVDFixedAxis;
                            IVDSharedAxis sAxis = axis as IVDSharedAxis;
                            IVDStandardAxis stdAxis = axis as IVDStandardAxis;

                            // Precedence among the three axis kinds is the same as for the x axis:
                            // the standard check runs last and wins.
                            if (fAxis != null)
                                yaxisObject = new XaFixedAxis(this.VarDescVariable, axis);

                            if (sAxis != null)
                                yaxisObject = new XaCommonAxisVariable(axis);

                            if (stdAxis != null)
                                yaxisObject = new XaStandardAxis(axis, this.VarDescVariable);
                        }
                    }
                }

                return yaxisObject;
            }
        }

        /// <summary>
        /// Linear search of the store's children for the first one whose KeyName matches the given
        /// name by ordinal, case-sensitive comparison. Returns null when there is no child
        /// collection, no match, or the only match does not implement both IValueStore and
        /// IValueStoreInProc.
        /// </summary>
        private IValueStore GetSubValueStore(IValueStore mainValueStore, string subValueStoreName)
        {
            IValueStore subVS = null;
            IValueStores vss = mainValueStore.ValueStores as IValueStores;
            if (vss != null)
            {
                foreach (Object obj in vss)
                {
                    IValueStore vs = obj as IValueStore;
                    IValueStoreInProc vsInProc = obj as IValueStoreInProc;
                    // A child must implement both interfaces: IValueStoreInProc supplies the key
                    // name, IValueStore is what gets returned.
                    if ((vs != null) && (vsInProc != null))
                    {
                        string name = vsInProc.KeyName as string;
                        if (name != null)
                        {
                            if (string.CompareOrdinal(name, subValueStoreName) == 0)
                            {
                                subVS = vs;
                                break;
                            }
                        }
                    }
                }
            }

            return subVS;
        }

        /// <summary>
        /// Converts a read store into the client-facing shape. For xDim 3 and yDim 2, a flat
        /// function array [a,b,c,d,e,f] becomes a matrix with [0,0]=a, [1,0]=b, [2,0]=c, [0,1]=d,
        /// [1,1]=e, [2,1]=f, because x varies fastest in the flat data.
        /// </summary>
        private object CorrectOutgoingValue(IValueStore valueStore)
        {
            object retVal = null;

            IValueStore functionVS = this.GetSubValueStore(valueStore, "FNC_VALUES");
            // Without a "FNC_VALUES" child, or when its value is not an array, the method returns
            // null.
            if (functionVS != null)
            {
                Array fncMatrix = functionVS.Value as Array;
                if (fncMatrix != null)
                {
                    int xDim = functionVS.XDimension;
                    int yDim = functionVS.YDimension;
                    // A zero or negative dimension means there are no function values, so the main
                    // store's own value is passed through unchanged.
                    if ((xDim > 0) && (yDim > 0))
                    {
                        object[,] fncMatrixObj = new object[xDim, yDim];
                        int index = 0;
                        // Outer loop over y and inner over x keeps index equal to i + j * xDim,
                        // matching the flat storage order.
                        for (int j = 0; j < yDim; j++)
                        {
                            for (int i = 0; i < xDim; i++)
                            {
                                fncMatrixObj.SetValue(fncMatrix.GetValue(index), i, j);
                                ++index;
                            }
                        }

                        // The reshaped matrix is also written back into the function store, so
                        // that store holds the two-dimensional form after this call.
                        functionVS.Value = fncMatrixObj;

                        object[] retVec = new object[3];
                        IValueStore xAxisVS = this.GetSubValueStore(valueStore, "AXIS_PTS_X");
                        IValueStore yAxisVS = this.GetSubValueStore(valueStore, "AXIS_PTS_Y");
                        // A scalar axis value is wrapped in a one-element array so clients receive
                        // an array for each axis.
                        Array xArr = xAxisVS.Value as Array;
                        if (xArr != null)
                            retVec[0] = xAxisVS.Value;
                        else
                            retVec[0] = new object[1] { xAxisVS.Value };
                        Array yArr = yAxisVS.Value as Array;
                        if (yArr != null)
                            retVec[1] = yAxisVS.Value;
                        else
                            retVec[1] = new object[1] { yAxisVS.Value };
                        retVec[2] = fncMatrixObj;
                        retVal = retVec;
                    }
                    else //no function values
                        retVal = valueStore.Value;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Reshapes client input to fit the destination store, whose current Value must be an
        /// array; its length selects the layout. Only the store's Value is replaced; the ref
        /// reference itself is never reassigned. Any unsupported shape ends in a ServiceException
        /// with the incorrect-data-format message.
        /// </summary>
        private void SetValue(ref IValueStore destinationValueStore, object inputValue)
        {
            Array vsValue = destinationValueStore.Value as Array;
            if (vsValue != null)
            {
                int size = vsValue.GetLength(0);

                Array val = inputValue as Array;
                if (val != null)
                {
                    int rank = val.Rank;
                    if (rank == 1)
                    {
                        int len = val.GetLength(0);
                        // A three-element input aimed at a five-element store gets the x and y
                        // axis lengths appended. For {[1,2,3],[10,20],matrix} the stored value is
                        // {[1,2,3],[10,20],matrix,3,2}; a non-array axis leaves its length slot
                        // null.
                        if ((len == 3) && (size == 5))
                        {
                            object xaxis = val.GetValue(0);
                            object yaxis = val.GetValue(1);
                            Array xAxisArr = xaxis as Array;
                            Array yAxisArr = yaxis as Array;

                            object[] retVec = new object[5];
                            retVec[0] = val.GetValue(0);
                            retVec[1] = val.GetValue(1);
                            retVec[2] = val.GetValue(2);
                            if(xAxisArr != null)
                                retVec[3] = xAxisArr.Length;

                            if(yAxisArr != null)
                                retVec[4] = yAxisArr.Length;

                            destinationValueStore.Value = retVec;
                            return;
                        }
                        else
                            if (len == size)
                            {
                                destinationValueStore.Value = inputValue;
                                return;
                            }
                        throw new ServiceException(Properties.Resources.ToolautomationErrorIncorrectDataFormat);
                    }
                    else
                        if (rank == 2)
                        {
                            // In the two-dimensional form, row 0 holds x axis points, row 1 holds
                            // y axis points and later rows hold arrays of function values. Axes
                            // and matrix are all sized by the column count, so the result is
                            // square.
                            int gridSize = val.GetLength(1);
                            int xIndex = 0;
                            int yIndex = 0;

                            object[] xAxisValue = new object[gridSize];
                            object[] yAxisValue = new object[gridSize];
                            object[,] functionValue = new object[gridSize, gridSize];

                            // The array enumerator walks the last dimension fastest, so xIndex
                            // follows the column and yIndex the row; xIndex wraps to 0 and yIndex
                            // advances after gridSize elements.
                            System.Collections.IEnumerator xyEnumerator = val.GetEnumerator();
                            bool hasNext = xyEnumerator.MoveNext();
                            while (hasNext)
                            {
                                object current = xyEnumerator.Current;
                                switch (yIndex)
                                {
                                    case 0:
                                        xAxisValue[xIndex] = current;
                                        break;
                                    case 1:
                                        yAxisValue[xIndex] = current;
                                        break;
                                    default:
                                        // An element of a function row must itself be an array;
                                        // its items fill functionValue[xIndex, 0..]. A non-array
                                        // element leaves that column null.
                                        Array opArr = current as Array;
                                        if (opArr != null)
                                        {
                                            System.Collections.IEnumerator opEnumerator = opArr.GetEnumerator();
                                            // hasNext is shared with the inner loop and ends false
                                            // there, but the outer loop reassigns it from the
                                            // outer enumerator before its next test, so outer
                                            // iteration continues.
                                            hasNext = opEnumerator.MoveNext();
                                            int i = 0;
                                            while (hasNext)
                                            {
                                                functionValue[xIndex, i] = opEnumerator.Current;
                                                ++i;
                                                hasNext = opEnumerator.MoveNext();
                                            }
                                        }
                                        break;
                                }
                                ++xIndex;

                                if (xIndex == gridSize)
                                {
                                    xIndex = 0;
                                    ++yIndex;
                                }
                                hasNext = xyEnumerator.MoveNext();
                            }
                            object[] outVal = null;
                            // A three-element store gets axes and matrix; a five-element store
                            // also gets gridSize twice as the axis counts. For a 3x4 input,
                            // gridSize is 4 and the five-element result ends with 4, 4.
                            switch (size)
                            {
                                case 3:
                                    outVal = new object[3] { xAxisValue, yAxisValue, functionValue };
                                    break;
                                case 5:
                                    outVal = new object[5] { xAxisValue, yAxisValue, functionValue, gridSize, gridSize };
                                    break;
                                default:
                                    throw new ServiceException(Properties.Resources.ToolautomationErrorIncorrectDataFormat);
                            }
                            destinationValueStore.Value = outVal;
                            return;
                        }
                }
            }
            throw new ServiceException(Properties.Resources.ToolautomationErrorIncorrectDataFormat);
        }

        IXaMatrixVariable IXaMapVariable.FunctionValues
        {
            get
            {
                // A delegate is bound to this object by the running accessor's own name, so the
                // invoker re-enters this same getter on its thread and the result is returned from
                // there.
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<IXaMatrixVariable> d = (STAInvoker.STACallWrapper<IXaMatrixVariable>)Delegate.CreateDelegate(
                         typeof(STAInvoker.STACallWrapper<IXaMatrixVariable>),
                         (IXaMapVariable)this,
                         MethodBase.GetCurrentMethod().Name
                         );

                    return m_STAInvoker.Call(d);
                }

                // The AutomationFlag stays active for the whole forwarded call and is disposed
                // even when an exception is thrown.
                using (new AutomationFlag(true))
                {
                    // Relies on the lazily created wrapper being an XaMatrixVariable, which this
                    // cast then exposes through the public matrix interface.
                    if (IsValid)
                        return (IXaMatrixVariable)((IXaMapVariableInternal)this).FunctionValues;
                    else
                        throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                }
            }
        }

        object IXaMapVariable.XAxis
        {
            get
            {
                // Same re-dispatch pattern as FunctionValues; the returned object is the cached
                // axis wrapper or null when no axis kind matched.
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<object> d = (STAInvoker.STACallWrapper<object>)Delegate.CreateDelegate(
                        typeof(STAInvoker.STACallWrapper<object>),
                        (IXaMapVariable)this,
                        MethodBase.GetCurrentMethod().Name
                        );

                    return m_STAInvoker.Call(d);
                }

                // An invalid object is reported to automation clients as a COMException instead of
                // returning a stale axis.
                using (new AutomationFlag(true))
                {
                    if (IsValid)
                        return ((IXaMapVariableInternal)this).XAxis;
                    else
                        throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                }
            }
        }

        object IXaMapVariable.YAxis
        {
            get
            {
                // Re-dispatched the same way as the x axis getter, by the running accessor's name.
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<object> d = (STAInvoker.STACallWrapper<object>)Delegate.CreateDelegate(
                        typeof(STAInvoker.STACallWrapper<object>),
                        (IXaMapVariable)this,
                        MethodBase.GetCurrentMethod().Name
                        );

                    return m_STAInvoker.Call(d);
                }

                using (new AutomationFlag(true))
                {
                    // Returns the cached y axis wrapper, or null when the map has no recognised y
                    // axis.
                    if (IsValid)
                        return ((IXaMapVariableInternal)this).YAxis;
                    else
                        throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                }
            }
        }

        IXaVariableIdentifier IXaMapVariable.Identifier
        {
            get
            {
                // Re-dispatch follows the same name-based delegate pattern as the other accessors.
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<IXaVariableIdentifier> d = (STAInvoker.STACallWrapper<IXaVariableIdentifier>)Delegate.CreateDelegate(
                        typeof(STAInvoker.STACallWrapper<IXaVariableIdentifier>),
                        (IXaMapVariable)this,
                        MethodBase.GetCurrentMethod().Name
                        );

                    return m_STAInvoker.Call(d);
                }

                using (new AutomationFlag(true))
                {
                    // The identifier comes from the base internal interface and is cast to its
                    // public interface for clients.
                    if (IsValid)
                        return (IXaVariableIdentifier)((IXaVariableBaseInternal)this).Identifier;
                    else
                        throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                }
            }
        }

        VariableType IXaMapVariable.Type
        {
            get
            {
                // Same name-based re-dispatch, here returning a VariableType value through the
                // invoker.
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<VariableType> d = (STAInvoker.STACallWrapper<VariableType>)Delegate.CreateDelegate(
                        typeof(STAInvoker.STACallWrapper<VariableType>),
                        (IXaMapVariable)this,
                        MethodBase.GetCurrentMethod().Name
                        );

                    return m_STAInvoker.Call(d);
                }

                using (new AutomationFlag(true))
                {
                    // The type is read from the base internal interface only after the validity
                    // check.
                    if (IsValid)
                        return ((IXaVariableBaseInternal)this).Type;
                    else
                        throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                }
            }
        }

        object IXaMapVariable.ValueSource
        {
            get
            {
                // Getter re-dispatch uses the value-returning wrapper; the result is whatever the
                // internal ValueSource yields.
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<object> d = (STAInvoker.STACallWrapper<object>)Delegate.CreateDelegate(
                        typeof(STAInvoker.STACallWrapper<object>),
                        (IXaMapVariable)this,
                        MethodBase.GetCurrentMethod().Name
                        );

                    return m_STAInvoker.Call(d);
                }

                using (new AutomationFlag(true))
                {
                    // Forwards through the base internal interface, reached via the same object.
                    if (IsValid)
                        return ((IXaVariableBaseInternal)this).ValueSource;
                    else
                        throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                }
            }
            set
            {
                // The setter uses the void wrapper and passes the value through the invoker, so
                // the write happens entirely on the invoker's side.
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<object> d = (STAInvoker.STACallWrapperVoid<object>)Delegate.CreateDelegate(
                         typeof(STAInvoker.STACallWrapperVoid<object>),
                         (IXaMapVariable)this,
                         MethodBase.GetCurrentMethod().Name
                         );

                    m_STAInvoker.Call(d, value);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        // The write reaches the internal ValueSource only while the object is
                        // valid; otherwise nothing is written and a COMException is thrown.
                        if (IsValid)
                            ((IXaVariableBaseInternal)this).ValueSource = value;
                        else
                            throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                    }
                }
            }
        }

        object IXaMapVariable.ValueConverted
        {
            get
            {
                // Same re-dispatch as the source value getter, for the converted form.
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<object> d = (STAInvoker.STACallWrapper<object>)Delegate.CreateDelegate(
                         typeof(STAInvoker.STACallWrapper<object>),
                         (IXaMapVariable)this,
                         MethodBase.GetCurrentMethod().Name
                         );

                    return m_STAInvoker.Call(d);
                }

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
                // Converted writes are re-dispatched with the value, mirroring the source value
                // setter.
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<object> d = (STAInvoker.STACallWrapperVoid<object>)Delegate.CreateDelegate(
                        typeof(STAInvoker.STACallWrapperVoid<object>),
                        (IXaMapVariable)this,
                        MethodBase.GetCurrentMethod().Name
                        );

                    m_STAInvoker.Call(d, value);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        // Forwards to the internal ValueConverted, where writability is checked
                        // before the store is written.
                        if (IsValid)
                            ((IXaVariableBaseInternal)this).ValueConverted = value;
                        else
                            throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                    }
                }
            }
        }

        bool IXaMapVariable.IsWritable
        {
            get
            {
                // Writability is also read through the re-dispatch pattern, so clients on any
                // thread get the same result.
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<bool> d = (STAInvoker.STACallWrapper<bool>)Delegate.CreateDelegate(
                         typeof(STAInvoker.STACallWrapper<bool>),
                         (IXaMapVariable)this,
                         MethodBase.GetCurrentMethod().Name
                         );

                    return m_STAInvoker.Call(d);
                }

                using (new AutomationFlag(true))
                {
                    // Forwarded to the base internal interface after the validity check.
                    if (IsValid)
                        return ((IXaVariableBaseInternal)this).IsWritable;
                    else
                        throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                }
            }
        }

        bool IXaMapVariable.IsReadable
        {
            get
            {
                // Readability uses the same name-based re-dispatch as the other accessors.
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<bool> d = (STAInvoker.STACallWrapper<bool>)Delegate.CreateDelegate(
                        typeof(STAInvoker.STACallWrapper<bool>),
                        (IXaMapVariable)this,
                        MethodBase.GetCurrentMethod().Name
                        );

                    return m_STAInvoker.Call(d);
                }

                using (new AutomationFlag(true))
                {
                    // Forwarded to the base internal interface; an invalid object throws instead
                    // of returning false.
                    if (IsValid)
                        return ((IXaVariableBaseInternal)this).IsReadable;
                    else
                        throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                }
            }
        }
    }
}
