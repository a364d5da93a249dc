/*
 * Exposes a value block variable (an array-valued variable) to COM automation clients. Each
 * explicit public interface member first checks the per-instance STA invoker. If the caller is on
 * another thread, it re-invokes the same member on the STA thread. Otherwise it enters an
 * AutomationFlag scope, checks IsValid and forwards to the matching internal interface member, or
 * throws a COMException for a stale object. The two override value properties move whole arrays
 * through value store objects, reshaping dimensions on the way in and out. Sizes reads the
 * dimension list from the underlying variable description.
 */
using System;
using System.Diagnostics.Contracts;
using System.Runtime.InteropServices;
using torneTec.Common.Automation;
using torneTec.Common.BasicVarDesc;
using torneTec.Common.UnitsAndScaling.Automation;
using torneTec.ToolAutomation.ControlDeskNG;
using torneTec.ToolAutomation.ControlDeskNG.Internal;

namespace torneTec.VariablesManagementLibrary.Automation
{
    /// <summary>
    /// Represents a value block variable in the automation object model.
    /// </summary>
    /// <remarks>
    /// <para>See <see cref="XaArrayBase"/> class for general details on dimension handling. Please check the example section in <see cref="XaFloatValue"/> class for examples about reading and writing values.</para>
    /// </remarks>
    [ComDefaultInterface(typeof (torneTec.ToolAutomation.ControlDeskNG.IXaValueBlockVariable))]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class XaValueBlockVariable : XaArrayBase, torneTec.ToolAutomation.ControlDeskNG.Internal.IXaValueBlockVariableInternal,
        torneTec.ToolAutomation.ControlDeskNG.IXaValueBlockVariable
    {
        #region Internal stuff

        /// <summary>
        /// Per-instance invoker used by every public interface member in this class to decide
        /// whether the call must be marshalled to the STA thread, and to perform that marshalling.
        /// </summary>
        private torneTec.Common.Automation.STAInvoker m_STAInvoker = new torneTec.Common.Automation.STAInvoker();

        /// <summary>
        /// Adds no state of its own; the variable description is handed to the array base, which
        /// later supplies VarDescVariable for Sizes.
        /// </summary>
        public XaValueBlockVariable(torneTec.Common.BasicVarDesc.IVDVariable variable)
            : base(variable)
        {
        }
        #endregion

        #region Configured value accessors

        /// <summary>
        /// Returns/sets the variable's converted value.
        /// </summary>
        /// <seealso cref="XaVariableBase.ValueSource">Property ValueSource</seealso>
        override public object ValueConverted
        {
            // Checks readability before touching the variable, then reads the converted value into
            // a value store and reshapes it into the dimensions returned to the caller.
            get
            {
                EnsureIsReadable();
                torneTec.ValueStoreKernelLib3.IValueStore arrValueStore = ReadConvertedValue();
                return CorrectOutputValueDimensions(arrValueStore);
            }
            // Order matters: a converted-value store is created and configured first, the caller's
            // value is reshaped and copied into it, and only the filled store is written back.
            // Writability is checked before any store is built.
            set
            {
                EnsureIsWritable();
                torneTec.ValueStoreKernelLib3.IValueStore arrValueStore = CreateAndConfigureConvertedValueStoreObject();
                CorrectInputValueDimensionsAndSetValue(arrValueStore, value);
                WriteConvertedValue(arrValueStore);
            }
        }

        /// <summary>
        /// Returns/sets the variable's source value.
        /// </summary>
        /// <seealso cref="XaVariableBase.ValueConverted">Property ValueConverted</seealso>
        override public object ValueSource
        {
            // Same read path as ValueConverted, but it reads the source value store instead of the
            // converted one.
            get
            {
                EnsureIsReadable();
                torneTec.ValueStoreKernelLib3.IValueStore arrValueStore = ReadSourceValue();
                return CorrectOutputValueDimensions(arrValueStore);
            }
            // Mirrors the ValueConverted setter for the source value: check writability, build and
            // configure a source store, fill it with the reshaped value, then write it.
            set
            {
                EnsureIsWritable();
                torneTec.ValueStoreKernelLib3.IValueStore arrValueStore = CreateAndConfigureSourceValueStoreObject();
                CorrectInputValueDimensionsAndSetValue(arrValueStore, value);
                WriteSourceValue(arrValueStore);
            }
        }
        #endregion

        #region IXaValueBlockVariableInternal

        /// <summary>
        /// Copies the dimension list of the variable description into a new int array, keeping
        /// enumeration order. It returns null when the description is not an IVDValueBlock.
        /// Example: a block described with dimensions 3 and 4 yields {3, 4}, and an empty dimension
        /// list yields a zero-length array.
        /// </summary>
        int[] torneTec.ToolAutomation.ControlDeskNG.Internal.IXaValueBlockVariableInternal.Sizes
        {
            get
            {
                int[] arr = null;
                torneTec.Common.BasicVarDesc.IVDValueBlock vdVB = VarDescVariable as torneTec.Common.BasicVarDesc.IVDValueBlock;
                if (vdVB != null)
                {
                    torneTec.Common.DataTypes.ILongs dims = vdVB.Dimensions;

                    // The array is sized from Count before enumeration, so the index-based copy
                    // assumes the enumeration yields exactly Count values.
                    int count = dims.Count;
                    arr = new int[count];
                    int index = 0;
                    foreach (int val in dims)
                    {
                        arr[index] = val;
                        index++;
                    }
                }
                return arr;
            }
        }
        #endregion IXaValueBlockVariableInternal

        #region IXaValueBlockVariable

        /// <summary>
        /// Public entry point for Sizes. Unlike the internal member, this path performs the thread
        /// and validity checks.
        /// </summary>
        int[] torneTec.ToolAutomation.ControlDeskNG.IXaValueBlockVariable.Sizes
        {
            get
            {
                // On a foreign thread, the delegate re-reads this same public property through the
                // invoker. On the STA thread, InvokeRequired takes the other branch, so the call
                // reaches the validity check instead of recursing.
                if (m_STAInvoker.InvokeRequired)
                {
                    torneTec.Common.Automation.STAInvoker.STACallWrapper<int[]> d = delegate()
                    {
                        return ((torneTec.ToolAutomation.ControlDeskNG.IXaValueBlockVariable)this).Sizes;
                    };
                    return m_STAInvoker.Call<int[]>(d);
                }
                else using (new AutomationFlag(true))
                {
                    // Validity is checked inside the AutomationFlag scope. A valid object returns
                    // the internal Sizes result, which is null for a non-value-block description.
                    // An invalid one raises a COMException to the COM client.
                    if (IsValid)
                        return ((torneTec.ToolAutomation.ControlDeskNG.Internal.IXaValueBlockVariableInternal)this).Sizes;
                    // Object is invalid (stale).
                    throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                }
            }
        }
        #endregion IXaValueBlockVariable

        #region IXaValueBlockVariable (additional)

        /// <summary>
        /// Same marshal, validate and forward pattern as Sizes, applied to the variable's
        /// identifier.
        /// </summary>
        torneTec.ToolAutomation.ControlDeskNG.IXaVariableIdentifier torneTec.ToolAutomation.ControlDeskNG.IXaValueBlockVariable.Identifier
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    torneTec.Common.Automation.STAInvoker.STACallWrapper<torneTec.ToolAutomation.ControlDeskNG.IXaVariableIdentifier> d = delegate()
                    {
                        return ((torneTec.ToolAutomation.ControlDeskNG.IXaValueBlockVariable)this).Identifier;
                    };
                    return m_STAInvoker.Call<torneTec.ToolAutomation.ControlDeskNG.IXaVariableIdentifier>(d);
                }
                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        // The internal base identifier is cast to the public identifier interface
                        // before being handed to the automation client.
                        return (torneTec.ToolAutomation.ControlDeskNG.IXaVariableIdentifier)((torneTec.ToolAutomation.ControlDeskNG.Internal.IXaVariableBaseInternal)this).Identifier;
                    }
                    else   // Object is invalid (stale).
                        throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                }
            }
        }

        /// <summary>
        /// Returns the variable type from the internal base interface, following the same thread
        /// and validity checks.
        /// </summary>
        torneTec.ToolAutomation.ControlDeskNG.VariableType torneTec.ToolAutomation.ControlDeskNG.IXaValueBlockVariable.Type
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    torneTec.Common.Automation.STAInvoker.STACallWrapper<torneTec.ToolAutomation.ControlDeskNG.VariableType> d = delegate()
                    {
                        return ((torneTec.ToolAutomation.ControlDeskNG.IXaValueBlockVariable)this).Type;
                    };
                    return m_STAInvoker.Call<torneTec.ToolAutomation.ControlDeskNG.VariableType>(d);
                }
                using (new AutomationFlag(true))
                {
                    if (IsValid)
                        return ((torneTec.ToolAutomation.ControlDeskNG.Internal.IXaVariableBaseInternal)this).Type;
                    else   // Object is invalid (stale).
                        throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                }
            }
        }

        /// <summary>
        /// Public value access for COM clients. Reads and writes are forwarded to the internal base
        /// interface's ValueSource only after marshalling and the validity check.
        /// </summary>
        object torneTec.ToolAutomation.ControlDeskNG.IXaValueBlockVariable.ValueSource
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    torneTec.Common.Automation.STAInvoker.STACallWrapper<object> d = delegate()
                    {
                        return ((torneTec.ToolAutomation.ControlDeskNG.IXaValueBlockVariable)this).ValueSource;
                    };
                    return m_STAInvoker.Call<object>(d);
                }
                using (new AutomationFlag(true))
                {
                    if (IsValid)
                        return ((torneTec.ToolAutomation.ControlDeskNG.Internal.IXaVariableBaseInternal)this).ValueSource;
                    else
                        throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                }
            }
            // The setter uses the void wrapper so the incoming value travels to the STA thread as
            // the delegate argument rather than being captured.
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    torneTec.Common.Automation.STAInvoker.STACallWrapperVoid<object> d = delegate(object value1)
                    {
                        ((torneTec.ToolAutomation.ControlDeskNG.IXaValueBlockVariable)this).ValueSource = value1;
                    };
                    m_STAInvoker.Call<object>(d, value);
                    // Returning here is required; falling through would also assign the value on
                    // the calling thread, outside the STA.
                    return;
                }
                using (new AutomationFlag(true))
                {
                    // The assignment only happens for a valid object; a stale object gets a
                    // COMException and nothing is written.
                    if (IsValid)
                        ((torneTec.ToolAutomation.ControlDeskNG.Internal.IXaVariableBaseInternal)this).ValueSource = value;
                    else
                        throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                }
            }
        }

        /// <summary>
        /// Converted-value counterpart of the public ValueSource member, with the same marshalling,
        /// validation and forwarding.
        /// </summary>
        object torneTec.ToolAutomation.ControlDeskNG.IXaValueBlockVariable.ValueConverted
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    torneTec.Common.Automation.STAInvoker.STACallWrapper<object> d = delegate()
                    {
                        return ((torneTec.ToolAutomation.ControlDeskNG.IXaValueBlockVariable)this).ValueConverted;
                    };
                    return m_STAInvoker.Call<object>(d);
                }
                using (new AutomationFlag(true))
                {
                    if (IsValid)
                        return ((torneTec.ToolAutomation.ControlDeskNG.Internal.IXaVariableBaseInternal)this).ValueConverted;
                    else
                        throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                }
            }
            // Marshals the new converted value to the STA thread as the delegate argument when
            // needed.
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    torneTec.Common.Automation.STAInvoker.STACallWrapperVoid<object> d = delegate(object value1)
                    {
                        ((torneTec.ToolAutomation.ControlDeskNG.IXaValueBlockVariable)this).ValueConverted = value1;
                    };
                    m_STAInvoker.Call<object>(d, value);
                    // Ends the call after the marshalled assignment so the value is not also set
                    // on the calling thread.
                    return;
                }
                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        ((torneTec.ToolAutomation.ControlDeskNG.Internal.IXaVariableBaseInternal)this).ValueConverted = value;
                    }
                    else
                        throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                }
            }
        }

        /// <summary>
        /// Reports writability from the internal base interface, marshalled and validity-checked
        /// like the other public members.
        /// </summary>
        bool torneTec.ToolAutomation.ControlDeskNG.IXaValueBlockVariable.IsWritable
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    torneTec.Common.Automation.STAInvoker.STACallWrapper<bool> d = delegate()
                    {
                        return ((torneTec.ToolAutomation.ControlDeskNG.IXaValueBlockVariable)this).IsWritable;
                    };
                    return m_STAInvoker.Call<bool>(d);
                }
                using (new AutomationFlag(true))
                {
                    if (IsValid)
                        return ((torneTec.ToolAutomation.ControlDeskNG.Internal.IXaVariableBaseInternal)this).IsWritable;
                    // Object is invalid (stale).
                    throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                }
            }
        }

        /// <summary>
        /// Reports readability the same way. A stale object throws a COMException instead of
        /// returning false.
        /// </summary>
        bool torneTec.ToolAutomation.ControlDeskNG.IXaValueBlockVariable.IsReadable
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    torneTec.Common.Automation.STAInvoker.STACallWrapper<bool> d = delegate()
                    {
                        return ((torneTec.ToolAutomation.ControlDeskNG.IXaValueBlockVariable)this).IsReadable;
                    };
                    return m_STAInvoker.Call<bool>(d);
                }
                using (new AutomationFlag(true))
                {
                    if (IsValid)
                        return ((torneTec.ToolAutomation.ControlDeskNG.Internal.IXaVariableBaseInternal)this).IsReadable;
                    // Object is invalid (stale).
                    throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                }
            }
        }
        #endregion IXaValueBlockVariable
    }
}
