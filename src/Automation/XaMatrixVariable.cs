/*
 * Exposes a matrix-shaped variable to COM automation, reading and writing its source or converted
 * value as a two-dimensional array. Reads fetch a composite value store, pick the child store
 * keyed "FNC_VALUES" and reshape its flat array into an object[,] with x running fastest. Writes
 * check writability, build a fresh value store, check the incoming array against the variable's X
 * by Y size, assign it to that same child store, drop the other children and write the result
 * back. The COM-facing explicit members first marshal onto the STA thread when needed, then set an
 * automation flag, check validity and forward to the internal members.
 */
namespace torneTec.VariablesManagementLibrary.Automation
{
    using torneTec.Common.Automation;
    using torneTec.Common.BasicVarDesc;
    using torneTec.ToolAutomation.ControlDeskNG;
    using torneTec.ToolAutomation.ControlDeskNG.Internal;
    using torneTec.ValueStoreKernelLib3;
    using System;
    using System.Runtime.InteropServices;
    using torneTec.VariablesManagementLibrary.Helpers;
    using torneTec.VariablesManagementLibrary.Properties;
 
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IXaMatrixVariable))]
    [ComVisible(true)]
    public class XaMatrixVariable : XaBaseVariable, IXaMatrixVariable, IXaMatrixVariableInternal
    {
        /// <summary>
        /// Each instance owns its invoker; the COM-facing accessors ask it whether a call must be
        /// re-dispatched onto the STA thread before the variable is touched.
        /// </summary>
        private STAInvoker m_STAInvoker = new STAInvoker();
        public XaMatrixVariable(IVDVariable variable) : base(variable) { }
        #region IXaMatrixVariableInternal Members

        /// <summary>
        /// Returns an object[,] for a matrix, the stored array for a vector (Y dimension 0), or
        /// null when there is no stored value, no "FNC_VALUES" child store, or X is not positive.
        /// </summary>
        public override object ValueConverted
		{
            get
			{
                EnsureIsReadable();
                IValueStore valueStore = ReadConvertedValue();
                if (valueStore != null)
                { 
                     IValueStore originalValueStore = GetSubValueStore(valueStore);
                     if (originalValueStore != null)
                     {
                         // The `as` cast yields null if the child store's value is not an array;
                         // the matrix is then still allocated, but every element stays null.
                         System.Array values = originalValueStore.Value as System.Array;
                         int sizex = originalValueStore.XDimension;
                         int sizey = originalValueStore.YDimension;

                         if (sizex > 0 && sizey > 0)
                         {
                             // The flat array is laid out row after row with x running fastest, so
                             // flat index z equals y * sizex + x. For sizex 3 and sizey 2, z 4
                             // lands at copy[1,1].
                             object[,] copy = new object[sizex, sizey];
                             int z = 0;
                             for (int y = 0; y < sizey; y++)
                             {
                                 for (int x = 0; x < sizex; x++)
                                 {
                                     if( values !=null)
                                     copy.SetValue(values.GetValue(z),x,y);
                                     z++;
                                 }
                             }
                             return copy;
                         }
                         else if (sizex > 0 && sizey ==0)
                         { 
                             // A Y dimension of 0 marks a one-dimensional value, which is returned
                             // as the store gives it rather than reshaped.
                             return originalValueStore.Value;
                         }
                         else
                             return null;
                     }
                }
              return null;
            }

			// Order matters: writability is checked before any store is created, and the size
			// check runs before the assignment, so a wrongly shaped array is rejected before it
			// reaches the store.
			set
			{
                EnsureIsWritable();
                IValueStore newValueStore = CreateAndConfigureConvertedValueStoreObject();
                IValueStore dataValueStore = GetSubValueStore(newValueStore);
                EnsureCorrectSize(value);
                try
                {
                    dataValueStore.Value = value;
                }
                 catch (Exception)
                {
                    // Any failure of the store to accept the value surfaces as the same
                    // wrong-data-type service error that the size check raises.
                    throw new ServiceException(Resources.ToolautomationErrorWrongDataType);
                }
                                       
                // Pruning runs after the assignment, so the store that is written back carries
                // only the filled "FNC_VALUES" part.
                RemoveUnusedValueStoreParts(newValueStore);

                WriteConvertedValue(newValueStore);
			}
		}

        /// <summary>
        /// Uses the same reshaping as the converted value, applied to the store returned by
        /// ReadSourceValue.
        /// </summary>
        public override object ValueSource
		{
			get
			{
                EnsureIsReadable();
                IValueStore valueStore = ReadSourceValue();

                if (valueStore != null)
                    { 
                     IValueStore originalValueStore = GetSubValueStore(valueStore);
                     if (originalValueStore != null)
                     {
                         System.Array values = originalValueStore.Value as System.Array;
                         int sizex = originalValueStore.XDimension;
                         int sizey = originalValueStore.YDimension;

                         if (sizex > 0 && sizey > 0)
                         {
                             object[,] copy = new object[sizex, sizey];
                             int z = 0;
                             for (int y = 0; y < sizey; y++)
                             {
                                 for (int x = 0; x < sizex; x++)
                                 {
                                     if(values != null)
                                       copy.SetValue(values.GetValue(z),x,y);
                                     z++;
                                 }
                             }
                             return copy;
                         }
                         else if (sizex > 0 && sizey == 0)
                         {
                             return originalValueStore.Value;
                         }
                         else
                             return null;
                     }
                }
              return null;
			}

			// Follows the same sequence as the converted setter, but builds its store with
			// CreateAndConfigureSourceValueStoreObject and writes it through WriteSourceValue.
			set
			{
                EnsureIsWritable();
                IValueStore newValueStore = CreateAndConfigureSourceValueStoreObject();
                IValueStore dataValueStore = GetSubValueStore(newValueStore);
                EnsureCorrectSize(value);

                try
                {
                    dataValueStore.Value = value;
                }
                catch (Exception)
                {
                    throw new ServiceException(Resources.ToolautomationErrorWrongDataType);
                }

                RemoveUnusedValueStoreParts(newValueStore);

                WriteSourceValue(newValueStore);

			}
		}

        #endregion

        #region Helpers

        /// <summary>
        /// Scans the composite store's children for the first one whose KeyName equals "FNC_VALUES"
        /// under ordinal comparison, so case matters. Returns null when there is no child
        /// collection, when no entry carries that key, or when entries lack either interface.
        /// </summary>
        private torneTec.ValueStoreKernelLib3.IValueStore GetSubValueStore(IValueStore mainValueStore)
        {
            IValueStore dataValueStore = null;
            IValueStores valueStores = mainValueStore.ValueStores as IValueStores;
            if (valueStores != null)
            {
                foreach (object newCompositeValueStore in valueStores)
                {
                    IValueStore newValueStore = newCompositeValueStore as IValueStore;
                    IValueStoreInProc newValueStoreInProc = newCompositeValueStore as IValueStoreInProc;
                    if (newValueStore != null && newValueStoreInProc != null)
                    {                       
                        string keyName = newValueStoreInProc.KeyName as string;
                        if (keyName != null)
                        {
                            const string FUNCTIONVALUE = "FNC_VALUES";
                            if (string.CompareOrdinal(keyName, FUNCTIONVALUE) == 0)
                            { 
                                dataValueStore = newValueStore;
                                break;
                            } 
                        }                      
                    }
                }
            }
            return dataValueStore;
        }

        /// <summary>
        /// Reduces the child collection to the single "FNC_VALUES" entry by clearing it and
        /// re-adding that entry under the same key. If no such entry exists, the collection is left
        /// unchanged.
        /// </summary>
        private void RemoveUnusedValueStoreParts(IValueStore mainValueStore)
        {
            IValueStores valueStores = mainValueStore.ValueStores as IValueStores;
            if (valueStores != null)
            {
                const string FUNCTIONVALUE = "FNC_VALUES";
                foreach (object newCompositeValueStore in valueStores)
                {
                    IValueStore newValueStore = newCompositeValueStore as IValueStore;
                    IValueStoreInProc newValueStoreInProc = newCompositeValueStore as IValueStoreInProc;
                    if (newValueStore != null && newValueStoreInProc != null)
                    {
                        string keyName = newValueStoreInProc.KeyName as string;
                        if (keyName != null && string.CompareOrdinal(keyName, FUNCTIONVALUE) == 0)
                        {
                            valueStores.Clear(); // clear the list...
                            valueStores.Add(keyName, newValueStore); // .. and add the item only...so the items in valuestore are now same as in Variable.
                            // Leaving the loop right after Clear and Add keeps enumeration from
                            // continuing over the collection it has just changed.
                            break;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Accepts only arrays that match the variable's size: rank 1 must hold X*Y elements, and
        /// rank 2 must be exactly X by Y. With size 4 by 3, a 12-element vector or a [4,3] array
        /// passes, while a [3,4] array or 10 elements fails. Non-arrays and ranks of 3 or more
        /// always fail with the wrong-data-type error.
        /// </summary>
        private void EnsureCorrectSize(object value)
        {

            IXaMatrixVariable internalObject = this as IXaMatrixVariable;

            System.Array valueArray = value as System.Array;
            if (valueArray != null)
            {
                switch (valueArray.Rank)
                {
                    case 1:
                        if (valueArray.GetLength(0) != (internalObject as IXaMatrixVariableInternal).Size.X *
                    (internalObject as IXaMatrixVariableInternal).Size.Y)
                            throw new ServiceException(Resources.ToolautomationErrorWrongDataType);
                        break;
                    case 2:
                        if (valueArray.GetLength(0) != (internalObject as IXaMatrixVariableInternal).Size.X ||
                        valueArray.GetLength(1) != (internalObject as IXaMatrixVariableInternal).Size.Y)
                            throw new ServiceException(Resources.ToolautomationErrorWrongDataType);
                        break;
                    default:
                        throw new ServiceException(Resources.ToolautomationErrorWrongDataType);
                }
            }
            else
                throw new ServiceException(Resources.ToolautomationErrorWrongDataType);

        }
        #endregion

        /// <summary>
        /// When called off the STA thread, binds a delegate by name to this same explicit accessor
        /// and runs it through the invoker, so the body below executes on the STA thread.
        /// </summary>
        object IXaMatrixVariable.ValueSource
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // The string must match the explicit accessor's metadata name exactly; if the
                    // interface or namespace is renamed, CreateDelegate cannot find the method and
                    // throws at runtime.
                    STAInvoker.STACallWrapper<object> x1_STACallWrapper = (STAInvoker.STACallWrapper<object>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<object>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaMatrixVariable.get_ValueSource");
                    return m_STAInvoker.Call<object>(x1_STACallWrapper);
                }

                // The flag object is disposed at the end of the using block, including when the
                // invalid-object exception is thrown.
                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        return (this as IXaMatrixVariableInternal).ValueSource;
                    }
                    else
                    {
                        // An invalid variable is reported to COM clients as a COMException rather
                        // than as a service error.
                        throw new COMException("Object is invalid.");
                    }
                }

            }
            // The marshalled path returns right after the invoker call, because the invoked call
            // has already performed the write.
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<object> x1_STACallWrapper = (STAInvoker.STACallWrapperVoid<object>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid<object>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaMatrixVariable.set_ValueSource");
                    m_STAInvoker.Call<object>(x1_STACallWrapper, value);
                    return;
                }

                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        ((this as IXaMatrixVariableInternal)).ValueSource = value;
                    }
                    else
                    {
                        throw new COMException("Object is invalid.");
                    }
                }
            }
        }


        /// <summary>
        /// Applies the same marshalling, flag and validity pattern as the source value, but to the
        /// converted value.
        /// </summary>
        object IXaMatrixVariable.ValueConverted
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<object> x1_STACallWrapper = (STAInvoker.STACallWrapper<object>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<object>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaMatrixVariable.get_ValueConverted");
                    return m_STAInvoker.Call<object>(x1_STACallWrapper);
                }

                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        return (this as IXaMatrixVariableInternal).ValueConverted;
                    }
                    else
                    {
                        throw new COMException("Object is invalid.");
                    }
                }

            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<object> x1_STACallWrapper = (STAInvoker.STACallWrapperVoid<object>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid<object>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaMatrixVariable.set_ValueConverted");
                    m_STAInvoker.Call<object>(x1_STACallWrapper, value);
                    return;
                }

                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        ((this as IXaMatrixVariableInternal)).ValueConverted = value;
                    }
                    else
                    {
                        throw new COMException("Object is invalid.");
                    }
                }
            }
        }


        /// <summary>
        /// Returns the cached internal size object through its public 2D interface, using the same
        /// marshalling and validity checks.
        /// </summary>
        torneTec.ToolAutomation.ControlDeskNG.IXaSize2D IXaMatrixVariable.Size
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<IXaSize2D> x1_STACallWrapper = (STAInvoker.STACallWrapper<IXaSize2D>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<IXaSize2D>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaMatrixVariable.get_Size");
                    return m_STAInvoker.Call<IXaSize2D>(x1_STACallWrapper);
                }

                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        return (this as IXaMatrixVariableInternal).Size as IXaSize2D;
                    }
                    else
                    {
                        throw new COMException("Object is invalid.");
                    }
                }

            }
        }
        /// <summary>
        /// Size object cached on first request. It is built from the variable description and
        /// reused by the size checks in EnsureCorrectSize.
        /// </summary>
        private IXaSize2DInternal size2D;
        torneTec.ToolAutomation.ControlDeskNG.Internal.IXaSize2DInternal torneTec.ToolAutomation.ControlDeskNG.Internal.IXaMatrixVariableInternal.Size
        {
            get 
            {
                if (size2D == null)
                {
                    size2D = new XaSize2D(this.VarDescVariable);
                }
                return size2D; 
            }
        }


        /// <summary>
        /// Map variables are judged by the accessibility of their function values rather than of
        /// the variable itself. If such a variable is not an IVDMap, writable stays false and the
        /// write is refused. Any accessibility other than read-only counts as writable.
        /// </summary>
        private void EnsureIsWritable()
        {
            bool writable = false;

            if (Type == VariableType.VariableTypeMap)
            {
                IVDMap mapVariable = VarDescVariable as IVDMap;
                if (mapVariable != null)
                {
                   writable =  !(mapVariable.FunctionValues.Accessibility == VDAccessibilityConstants.VDAccessibilityConstReadOnly);
                }
            }
            else
            { 
                writable = !(VarDescVariable.Accessibility == VDAccessibilityConstants.VDAccessibilityConstReadOnly);
            }

            
            if (!writable)
            {
                throw new ServiceException(Resources.ToolautomationErrorVariableNotWritable);
            }
        }
    }
}
