/*
 * Exposes a measurement array variable to COM automation clients: values are read and written
 * through value stores from the base class, and the sizes come from the variable's description.
 * Each explicit interface member is a COM entry point. If the STA invoker says the call must be
 * marshalled, the member re-issues itself through the invoker. Otherwise it raises the automation
 * flag, checks IsValid and forwards to the internal interface. Writes check access and the online
 * state, fill a newly created store with the caller's value, and only then write that store.
 */
namespace torneTec.VariablesManagementLibrary.Automation
{
    using torneTec.Common.Automation;
    using System;
    using System.Runtime.InteropServices;
    using torneTec.ToolAutomation.ControlDeskNG;
    using torneTec.Common.BasicVarDesc;
    using torneTec.Common.DataTypes;
    using torneTec.ValueStoreKernelLib3;
    using torneTec.ToolAutomation.ControlDeskNG.Internal;

    /// <summary>
    /// With ClassInterfaceType.None no class interface is generated, so COM clients see
    /// IXaMeasurementArrayVariable as the default and reach other members only through the
    /// implemented interfaces.
    /// </summary>
    [ComVisible(true), ComDefaultInterface(typeof(IXaMeasurementArrayVariable))]
    [ClassInterface(ClassInterfaceType.None)]
    public class XaMeasurementArrayVariable : XaArrayBase, IXaMeasurementArrayVariableInternal, IXaMeasurementArrayVariable
    {
        /// <summary>
        /// Each instance has its own invoker. Every explicit interface member below asks it whether
        /// the call must be redirected before doing any work.
        /// </summary>
        private STAInvoker m_STAInvoker = new STAInvoker();

        /// <summary>
        /// The variable goes to XaArrayBase, which supplies VarDescVariable and the read, write and
        /// store-creation helpers used below, directly or through its own bases.
        /// </summary>
        public XaMeasurementArrayVariable(IVDVariable variable)
            : base(variable)
        {
        }

        public int[] Sizes
        {
            get
            {
                int[] resultSizes = null;
                // Only an IVDValueBlock description carries dimensions. Any other description
                // makes Sizes return null, not an empty array.
                IVDValueBlock valueBlock = VarDescVariable as IVDValueBlock;

                if (valueBlock != null)
                {
                    ILongs dimensions = valueBlock.Dimensions;

                    int dimensionCount = dimensions.Count;
                    // The array length is taken from Count, and the loop fills it in enumeration
                    // order. A block whose dimensions enumerate as 3 then 4 yields [3, 4].
                    resultSizes = new int[dimensionCount];

                    int i = 0;
                    foreach (int dimension in dimensions)
                    {
                        resultSizes[i] = dimension;
                        i++;
                    }
                }

                return resultSizes;
            }
        }

        public override object ValueConverted
        {
            get
            {
                // Readability and then the online state are checked before the read, so a failing
                // check stops the call before any store is read.
                EnsureIsReadable();
                EnsureIsOnline();
                IValueStore converted = ReadConvertedValue();

                // The store is passed through CorrectOutputValueDimensions, and callers receive
                // the object that method builds, not the IValueStore.
                return CorrectOutputValueDimensions(converted);
            }
            set
            {
                // Writability is checked first, then the online state. Either failure stops the
                // write before a store is created.
                EnsureIsWritable();
                EnsureIsOnline();
                IValueStore converted = CreateAndConfigureConvertedValueStoreObject();

                // The store has to receive the caller's value before it is written. Swapping this
                // line with the next would write the store as it was created.
                CorrectInputValueDimensionsAndSetValue(converted, value);
                WriteConvertedValue(converted);
            }
        }

        public override object ValueSource
        {
            get
            {
                EnsureIsReadable();
                EnsureIsOnline();
                // The same sequence as ValueConverted, but it uses the source-value read, create
                // and write helpers.
                IValueStore valueSource = ReadSourceValue();

                return CorrectOutputValueDimensions(valueSource);
            }
            set
            {
                EnsureIsWritable();
                EnsureIsOnline();
                IValueStore valueSource = CreateAndConfigureSourceValueStoreObject();

                CorrectInputValueDimensionsAndSetValue(valueSource, value);
                WriteSourceValue(valueSource);
            }
        }

        int[] IXaMeasurementArrayVariable.Sizes
        {
            get
            {
                // When InvokeRequired is true, the lambda calls this same explicit member again
                // through the invoker. On the invoker's thread, once no further invoke is
                // required, that call takes the direct branch below.
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<int[]> d = () => ((IXaMeasurementArrayVariable)this).Sizes;
                    return m_STAInvoker.Call(d);
                }
                else
                {
                    // The automation flag is raised for the using block, and its Dispose runs even
                    // when the invalid-object COMException is thrown.
                    using (new AutomationFlag(true))
                    {
                        if (this.IsValid)
                            return ((IXaMeasurementArrayVariableInternal)this).Sizes;
                        else
                            throw new COMException("Object is invalid.");
                    }
                }
            }
        }

        IXaVariableIdentifier IXaMeasurementArrayVariable.Identifier
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<IXaVariableIdentifier> d = () => ((IXaMeasurementArrayVariable)this).Identifier;
                    return m_STAInvoker.Call(d);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        // The internal Identifier is cast to the automation interface. If the
                        // object does not implement IXaVariableIdentifier, the cast throws
                        // InvalidCastException.
                        if (this.IsValid)
                            return (IXaVariableIdentifier)((IXaVariableBaseInternal)this).Identifier;
                        else
                            throw new COMException("Object is invalid.");
                    }
                }
            }
        }

        VariableType IXaMeasurementArrayVariable.Type
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<VariableType> d = () => ((IXaMeasurementArrayVariable)this).Type;
                    return m_STAInvoker.Call(d);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (this.IsValid)
                            return ((IXaVariableBaseInternal)this).Type;
                        else
                            throw new COMException("Object is invalid.");
                    }
                }
            }
        }

        /// <summary>
        /// The getter and setter marshal separately, so a read followed by a write from another
        /// thread makes two invoker calls.
        /// </summary>
        object IXaMeasurementArrayVariable.ValueSource
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<object> d = () => ((IXaMeasurementArrayVariable)this).ValueSource;
                    return m_STAInvoker.Call(d);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (this.IsValid)
                            return ((IXaVariableBaseInternal)this).ValueSource;
                        else
                            throw new COMException("Object is invalid.");
                    }
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // Setters use the void wrapper. The value is passed to the invoker as an
                    // argument and reaches the lambda as newValue.
                    STAInvoker.STACallWrapperVoid<object> d = newValue => ((IXaMeasurementArrayVariable)this).ValueSource = newValue;
                    m_STAInvoker.Call(d, value);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (this.IsValid)
                            ((IXaVariableBaseInternal)this).ValueSource = value;
                        else
                            throw new COMException("Object is invalid.");
                    }
                }
            }
        }

        object IXaMeasurementArrayVariable.ValueConverted
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<object> d = () => ((IXaMeasurementArrayVariable)this).ValueConverted;
                    return m_STAInvoker.Call(d);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (this.IsValid)
                            return ((IXaVariableBaseInternal)this).ValueConverted;
                        else
                            throw new COMException("Object is invalid.");
                    }
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<object> d = newValue => ((IXaMeasurementArrayVariable)this).ValueConverted = newValue;
                    m_STAInvoker.Call(d, value);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (this.IsValid)
                            ((IXaVariableBaseInternal)this).ValueConverted = value;
                        else
                            throw new COMException("Object is invalid.");
                    }
                }
            }
        }

        /// <summary>
        /// Like IsReadable below, this only reports the internal flag through the same marshal,
        /// flag and validity sequence. It does not itself block a write.
        /// </summary>
        bool IXaMeasurementArrayVariable.IsWritable
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<bool> d = () => ((IXaMeasurementArrayVariable)this).IsWritable;
                    return m_STAInvoker.Call(d);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (this.IsValid)
                            return ((IXaVariableBaseInternal)this).IsWritable;
                        else
                            throw new COMException("Object is invalid.");
                    }
                }
            }
        }

        bool IXaMeasurementArrayVariable.IsReadable
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<bool> d = () => ((IXaMeasurementArrayVariable)this).IsReadable;
                    return m_STAInvoker.Call(d);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (this.IsValid)
                            return ((IXaVariableBaseInternal)this).IsReadable;
                        else
                            throw new COMException("Object is invalid.");
                    }
                }
            }
        }
    }
}
