/*
 * Exposes a variable's standard axis to COM automation as IXaStandardAxis. Each public member
 * first checks whether it runs on the wrong thread and, if so, re-invokes itself through the
 * STAInvoker. Otherwise it enters an AutomationFlag scope, rejects invalid objects with a
 * COMException and forwards to the internal interface implementation. The internal getters read
 * the source or converted value store, pick the child store whose key matches the axis kind and
 * return its value as an array. The setters build a fresh store, reduce its children to the single
 * matching child holding the new value, and write the store back.
 */
using System;
using System.Runtime.InteropServices;

using torneTec.Common.BasicVarDesc;
using torneTec.Common.Automation;
using torneTec.ValueStoreKernelLib3;

using torneTec.ToolAutomation.ControlDeskNG;
using torneTec.VariablesManagementLibrary.Automation;
using torneTec.VariablesManagementLibrary.Helpers;

namespace torneTec.VariablesManagementLibrary.Automation
{
  /// Represents a standard axis valuehandling interface of a variable.
  [ComVisible(true), ClassInterface(ClassInterfaceType.None)]
  [ComDefaultInterface(typeof(IXaStandardAxis))]
  public class XaStandardAxis : XaAxis, IXaStandardAxis, torneTec.ToolAutomation.ControlDeskNG.Internal.IXaStandardAxisInternal
  {
    /// <summary>
    /// Used by every public member to detect a call from a thread other than the required STA
    /// thread and to marshal the call there.
    /// </summary>
    private STAInvoker m_STAInvoker = new STAInvoker();

    #region constructor

    /// <summary> Constructor. </summary>
    public XaStandardAxis(IVDAxis varDescAxis, IVDVariable varDescVariable) : base(varDescVariable)
    {
      // Kept for the helper methods, which choose the value-store key from this axis description's
      // Type.
      VarDescAxis = varDescAxis;
    }

    #endregion
    #region Internal properties

    /// <summary> Returns the an axis type. </summary>
    public override AxisType AxisType
    {
      get
      {
        // Constant for this class; curve-type distinctions come from VarDescAxis.Type, not from
        // this property.
        return AxisType.AxisStandard;
      }
    }            

    #endregion

    #region torneTec.ToolAutomation.ControlDeskNG.IXaStandardAxis properties

    /// <summary>
    /// The unconverted (source) value of the axis.
    /// </summary>
    object IXaStandardAxis.ValueSource
    {
      get
      {
        if (m_STAInvoker.InvokeRequired)
        {
          // The delegate is bound by the explicit interface method's runtime name, which is the
          // fully qualified interface name plus get_ValueSource. Renaming the namespace, the
          // interface or the property makes this lookup fail at runtime rather than at compile
          // time.
          var callWrapper = (STAInvoker.STACallWrapper<object>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<object>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaStandardAxis.get_ValueSource");
          // Runs this same getter on the STA thread, where InvokeRequired is false, so the local
          // path below executes there and its result is returned.
          return m_STAInvoker.Call<object>(callWrapper);
        }

        // The using block disposes the flag on every exit, including when the invalid-object
        // exception below is thrown.
        using (new AutomationFlag(true))
        {
          if (!IsValid)
          {
            // Checked before any value-store access, so a stale automation object fails with a COM
            // error instead of reaching the variable description.
            throw new COMException("Object is invalid.");
          }
          // Casting to the internal interface selects its explicit implementation further down,
          // which does the actual reading.
          return ((torneTec.ToolAutomation.ControlDeskNG.Internal.IXaStandardAxisInternal)this).ValueSource;
        }
      }

      set
      {
        if (m_STAInvoker.InvokeRequired)
        {
          var callWrapper = (STAInvoker.STACallWrapperVoid<object>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid<object>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaStandardAxis.set_ValueSource");
          // The void wrapper forwards the assigned value to this setter, which then runs on the
          // STA thread.
          m_STAInvoker.Call<object>(callWrapper, value);
          // Returning here stops the local path from running a second time on the calling thread.
          return;
        }

        using (new AutomationFlag(true))
        {
          if (!IsValid)
          {
            throw new COMException("Object is invalid.");
          }
          ((torneTec.ToolAutomation.ControlDeskNG.Internal.IXaStandardAxisInternal)this).ValueSource = value;
        }
      }
    }

    /// <summary>
    /// Returns the physical value.
    /// </summary>
    object IXaStandardAxis.ValueConverted
    {
      get
      {
        if (m_STAInvoker.InvokeRequired)
        {
          var callWrapper = (STAInvoker.STACallWrapper<object>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<object>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaStandardAxis.get_ValueConverted");
          return m_STAInvoker.Call<object>(callWrapper);
        }

        using (new AutomationFlag(true))
        {
          if (!IsValid)
          {
            throw new COMException("Object is invalid.");
          }
          return ((torneTec.ToolAutomation.ControlDeskNG.Internal.IXaStandardAxisInternal)this).ValueConverted;
        }
      }

      set
      {
        if (m_STAInvoker.InvokeRequired)
        {
          // Same marshalling as the ValueConverted getter, but through the void wrapper, which
          // carries the assigned value along.
          var callWrapper = (STAInvoker.STACallWrapperVoid<object>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid<object>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaStandardAxis.set_ValueConverted");
          m_STAInvoker.Call<object>(callWrapper, value);
          return;
        }

        using (new AutomationFlag(true))
        {
          if (!IsValid)
          {
            throw new COMException("Object is invalid.");
          }
          ((torneTec.ToolAutomation.ControlDeskNG.Internal.IXaStandardAxisInternal)this).ValueConverted = value;
        }
      }
    }

    /// <summary>
    /// Returns the axis type.
    /// </summary>
    AxisType IXaStandardAxis.AxisType
    {
      get
      {
        if (m_STAInvoker.InvokeRequired)
        {
          var callWrapper = (STAInvoker.STACallWrapper<AxisType>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<AxisType>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaStandardAxis.get_AxisType");
          return m_STAInvoker.Call<AxisType>(callWrapper);
        }

        using (new AutomationFlag(true))
        {
          if (!IsValid)
          {
            throw new COMException("Object is invalid.");
          }
          // Forwards through the base-axis internal interface rather than the standard-axis one,
          // because AxisType and Size are members of the base axis.
          return ((torneTec.ToolAutomation.ControlDeskNG.Internal.IXaAxisBaseInternal)this).AxisType;
        }
      }
    }

    /// <summary>
    /// Returns the size of the axis.
    /// </summary>
    int IXaStandardAxis.Size
    {
      get
      {
        if (m_STAInvoker.InvokeRequired)
        {
          var callWrapper = (STAInvoker.STACallWrapper<int>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<int>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaStandardAxis.get_Size");
          return m_STAInvoker.Call<int>(callWrapper);
        }

        using (new AutomationFlag(true))
        {
          if (!IsValid)
          {
            throw new COMException("Object is invalid.");
          }
          return ((torneTec.ToolAutomation.ControlDeskNG.Internal.IXaAxisBaseInternal)this).Size;
        }
      }
    }

    #endregion

    #region torneTec.ToolAutomation.ControlDeskNG.Internal.IXaStandardAxisInternal properties

    /// <summary>
    /// Returns the physical value.
    /// </summary>
    object torneTec.ToolAutomation.ControlDeskNG.Internal.IXaStandardAxisInternal.ValueConverted
    {
      get
      {
        // sanity checks
        EnsureIsReadable();

        // The whole converted store is read first; only one child of it belongs to this axis.
        var originalValueStore = ReadConvertedValue();
        // The child whose key matches this axis's type, for example AXIS_PTS_Y for a Y curve axis.
        var currentValueStore = GetAxisValueStore(originalValueStore);

        object returnValue = currentValueStore.Value;

        // ConvertToArray may replace returnValue through the ref parameter, so the caller receives
        // the array form.
        ConvertToArray(ref returnValue);
        return returnValue;
      }

      set
      {
        // sanity checks
        EnsureIsWritable();

        // A new store is created and configured instead of reading the current one, so only the
        // assigned value is written.
        var originalValueStore = CreateAndConfigureConvertedValueStoreObject();
        try
        {
          // Any exception raised while setting the value is replaced with a wrong-data-type
          // ServiceException, and the original exception is dropped.
          RemoveUnusedSubValueStoresAndSetValue(originalValueStore, value);
        }
        catch (Exception)
        {     
          throw new Helpers.ServiceException(torneTec.VariablesManagementLibrary.Properties.Resources.ToolautomationErrorWrongDataType);
        }

        // Reached only after the value was accepted, so a failed assignment never writes a store.
        WriteConvertedValue(originalValueStore);
      }
    }

    /// <summary>
    /// The unconverted (source) value of the axis.
    /// </summary>
    /// <value>The source value.</value>
    object torneTec.ToolAutomation.ControlDeskNG.Internal.IXaStandardAxisInternal.ValueSource
    {
      get
      {
        // sanity checks
        EnsureIsReadable();

        // Same flow as the converted getter, but reading the unconverted source store.
        var originalValueStore = ReadSourceValue();
        var currentValueStore = GetAxisValueStore(originalValueStore);

        object returnValue = currentValueStore.Value;

        ConvertToArray(ref returnValue);
        return returnValue;
      }

      set
      {
        // sanity checks
        EnsureIsWritable();

        var originalValueStore = CreateAndConfigureSourceValueStoreObject();
        try
        {
           RemoveUnusedSubValueStoresAndSetValue(originalValueStore, value);
        }
        catch (Exception)
        {
          throw new Helpers.ServiceException(torneTec.VariablesManagementLibrary.Properties.Resources.ToolautomationErrorWrongDataType);
        }       
        // Writes the reduced source store, with its one matching child, back to the variable.
        WriteSourceValue(originalValueStore);
      }
    }

    #endregion

    #region XaStandardAxis helper methods

    /// <summary>
    /// Returns the matching value store for the axis type.
    /// </summary>
    /// <returns></returns>
    private IValueStore GetAxisValueStore(IValueStore valueStore)
    {
      // Key for the child store. Standard axes map to AXIS_PTS and X, Y and Z curve axes to the
      // suffixed keys; any other type leaves the key unset.
      string xaAxisTypeString = "";
      switch (VarDescAxis.Type)
      {
        case VDVariableTypeConstants.VdAxisStandard:
          xaAxisTypeString = "AXIS_PTS";
        break;
        case VDVariableTypeConstants.VdAxisCurveX:
          xaAxisTypeString = "AXIS_PTS_X";
        break;
        case VDVariableTypeConstants.VdAxisCurveY:
          xaAxisTypeString = "AXIS_PTS_Y";
        break;
        case VDVariableTypeConstants.VdAxisCurveZ:
          xaAxisTypeString = "AXIS_PTS_Z";
        break;
        default:
        break;
      }

      IValueStore matchingValueStore = null;
      // When the store's ValueStores is not an IValueStores collection, no search happens and null
      // is returned.
      IValueStores valueStores = valueStore.ValueStores as IValueStores;
      if (valueStores != null)
      {
        foreach (object item in valueStores)
        {
          IValueStore currentValueStore = item as IValueStore;
          IValueStoreInProc currentValueStoreInProc = item as IValueStoreInProc;
          // An item is only considered when it implements both interfaces; its key name comes from
          // the in-process one.
          if (currentValueStore != null && currentValueStoreInProc != null)
          {
            string currentKeyName = currentValueStoreInProc.KeyName as string;
            if (currentKeyName != null)
            {
              // The comparison is ordinal and case-sensitive, and the first matching child wins.
              if (string.CompareOrdinal(currentKeyName, xaAxisTypeString) == 0)
              {
                matchingValueStore = currentValueStore;
                break;
              }
            }
          }
        }
      }
      // Null when no child carries the key; the callers read Value from this result without
      // checking it.
      return matchingValueStore;
    }

    /// <summary>
    /// Removes all unused sub value stores and adds the given new value and its matching ValueStore to the single remaining value store.
    /// </summary>
    /// <param name="valueStore"> The ValueStore that should be cleaned and filled.</param>
    /// <param name="value"> The new value for the axis. </param>
    private void RemoveUnusedSubValueStoresAndSetValue(IValueStore valueStore, object value)
    {
      string xaAxisTypeString = "";
      switch (VarDescAxis.Type)
      {
        case VDVariableTypeConstants.VdAxisStandard:
          xaAxisTypeString = "AXIS_PTS";
        break;
        case VDVariableTypeConstants.VdAxisCurveX:
          xaAxisTypeString = "AXIS_PTS_X";
        break;
        case VDVariableTypeConstants.VdAxisCurveY:
          xaAxisTypeString = "AXIS_PTS_Y";
        break;
        case VDVariableTypeConstants.VdAxisCurveZ:
          xaAxisTypeString = "AXIS_PTS_Z";
        break;
        default:
        break;
      }

      
      // Same key selection and child search as GetAxisValueStore, repeated inline here.
      IValueStore matchingValueStore = null;
      IValueStores valueStores = valueStore.ValueStores as IValueStores;
      if (valueStores != null)
      {
        foreach (object item in valueStores)
        {
          IValueStore currentValueStore = item as IValueStore;
          IValueStoreInProc currentValueStoreInProc = item as IValueStoreInProc;
          if (currentValueStore != null && currentValueStoreInProc != null)
          {
            string currentKeyName = currentValueStoreInProc.KeyName as string;
            if (currentKeyName != null)
            {
              if (string.CompareOrdinal(currentKeyName, xaAxisTypeString) == 0)
              {
                matchingValueStore = currentValueStore;
                break;
              }
            }
          }
        }
        // With no matching child the store is left unchanged and no error is raised, so the setter
        // writes it as it is.
        if(matchingValueStore != null)
        {
          // The value is assigned before the collection is cleared. If the assignment throws, the
          // children stay intact and the exception reaches the setter's catch.
          matchingValueStore.Value = value;

          // Removes every child, including the matching one, which is still held in
          // matchingValueStore.
          valueStores.Clear();

          // Re-adds the match under the same key. For example, children AXIS_PTS_X and AXIS_PTS_Y
          // on a Y curve axis leave only AXIS_PTS_Y, holding the new value.
          valueStores.Add(xaAxisTypeString, matchingValueStore);
        }
      }
    }
    #endregion
  }
}
