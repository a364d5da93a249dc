/*
 * Wraps a curve variable for COM automation, exposing its X axis, its function-value vector and
 * its whole value in source and converted form. The explicit IXaCurveVariable members do four
 * things in turn: move onto an STA thread when needed, open an AutomationFlag scope, check
 * IsValid, then delegate to the internal members. The axis and function-value wrappers are built
 * on first use and cached in fields. Writes reshape a two-row 2-D array into an array of row
 * arrays that matches the layout of the store's current value. Reads cut a three-element value
 * back to its first two elements.
 */
using System;
using System.Runtime.InteropServices;

using torneTec.Common.Automation;
using torneTec.Common.BasicVarDesc;
using torneTec.ToolAutomation.ControlDeskNG;
using torneTec.ToolAutomation.ControlDeskNG.Internal;
using torneTec.ValueStoreKernelLib3;
using torneTec.VariablesManagementLibrary.Helpers;
using torneTec.VariablesManagementLibrary.Properties;
using torneTec.VariablesManagementLibrary.Automation.Interfaces;
using IVDVariableDescription = torneTec.Common.BasicVarDesc.IVDVariableDescription;

namespace torneTec.VariablesManagementLibrary.Automation
{
  /// <summary>
  /// Curve variable class.
  /// </summary>
  [ComVisible(true)]
  [ComDefaultInterface(typeof(IXaCurveVariable))]
  [ClassInterface(ClassInterfaceType.None)]
  public class XaCurveVariable : XaBaseVariable, IXaCurveVariableInternal, IXaCurveVariable
  {
    /// <summary>
    /// Cached wrapper for the function-value part, created on the first access to the internal
    /// FunctionValues and reused after that.
    /// </summary>
    private IXaVectorVariableInternal functionValuesVector;
    /// <summary>
    /// Cached axis wrapper. It stays null while no matching axis kind is found, so the internal
    /// Axis getter tries again on later calls.
    /// </summary>
    private Object axisObject;
    /// <summary>
    /// Each explicit interface member asks this invoker whether the call must be forwarded to the
    /// STA thread before it runs.
    /// </summary>
    private STAInvoker m_STAInvoker = new STAInvoker();

    #region Constructor

    /// <summary>
    /// Initializes a new instance of the <see cref="XaCurveVariable" /> class.
    /// </summary>
    /// <param name="variable">The variable.</param>
    public XaCurveVariable(IVDVariable variable)
      : base(variable)
    {
    }

    #endregion

    #region IXaVariableInternal and IXaVariable members

    /// <summary>
    /// Builds the axis wrapper lazily from the description's X axis. It returns null when the
    /// description is not a curve, has no X axis, or has an axis that matches none of the three
    /// kinds.
    /// </summary>
    Object IXaCurveVariableInternal.Axis
    {
      get
      {
        if (axisObject == null)
        {
          var curve = VarDescVariable as IVDCurve;
          if (curve != null)
          {
            var axis = curve.XAxis;
            if (axis != null)
            {
              // The three type tests run one after another with no else, so an axis that
              // implements several interfaces keeps the last match: standard wins over shared, and
              // shared wins over fixed.
              var fixedAx = axis as IVDFixedAxis;
              var sharedAx = axis as IVDSharedAxis;
              var stdAx = axis as IVDStandardAxis;
              if (fixedAx != null)
              {
                axisObject = new XaFixedAxis(VarDescVariable, axis);
              }
              if (sharedAx != null)
              {
                axisObject = new XaCommonAxisVariable(axis);
              }
              if (stdAx != null)
              {
                axisObject = new XaStandardAxis(axis, VarDescVariable);
              }
            }
          }
        }
        return axisObject;
      }
    }

    /// <summary>
    /// Gets or sets the converted value of this variable.
    /// </summary>
    public override object ValueConverted
    {
      get
      {
        // Reads the converted value store and takes its payload. An array that is not three
        // elements long passes through unchanged.
        var value = ReadConvertedValue().Value;
        var array = value as Array;

        // GetUpperBound(0) == 2 means three elements, which is the layout Convert2DArray writes
        // with the point count appended. For example, {xs, ys, 4} is returned as {xs, ys}.
        if (array != null && array.GetUpperBound(0) == 2)
        {
          value = new object[] { array.GetValue(0), array.GetValue(1) };
        }
        return value;
      }
      set
      {
        // Writability is checked before any store is created, so a read-only variable fails
        // without touching the store.
        EnsureIsWritable();
        var convertedValueStore = CreateAndConfigureConvertedValueStoreObject();
        // The length of the store's current value decides whether the reshaped array gets two or
        // three elements.
        var objectArray = Convert2DArray(value, convertedValueStore);

        // Any failure to assign the reshaped array is reported as a wrong-data-type
        // ServiceException, and the original exception is dropped.
        try
        {
          convertedValueStore.Value = objectArray;
        }
        catch (Exception)
        {
          throw new ServiceException(Resources.ToolautomationErrorWrongDataType);
        }

        // Reached only after the store has accepted the value, so nothing is written when the type
        // does not match.
        WriteConvertedValue(convertedValueStore);
      }
    }

    /// <summary>
    /// Lazily creates a vector wrapper over the FunctionValues part of the same description and
    /// returns the cached wrapper on later calls.
    /// </summary>
    IXaVectorVariableInternal IXaCurveVariableInternal.FunctionValues
    {
      get
      {
        if (functionValuesVector == null)
        {
          functionValuesVector = new XaVectorVariable(VarDescVariable, VariablePart.FunctionValues);
        }
        return functionValuesVector;
      }
    }

    /// <summary>
    /// Gets or sets the source value of this variable.
    /// </summary>
    public override object ValueSource
    {
      get
      {
        // Trims the same way as the converted getter: a three-element array loses its trailing
        // element.
        var value = ReadSourceValue().Value;
        var array = value as Array;

        if (array != null && array.GetUpperBound(0) == 2)
        {
          value = new object[] { array.GetValue(0), array.GetValue(1) };
        }

        return value;
      }
      set
      {
        EnsureIsWritable();
        var sourceValueStore = CreateAndConfigureSourceValueStoreObject();
        // Follows the same steps as the converted setter, but works against the source value
        // store.
        var objectArray = Convert2DArray(value, sourceValueStore);

        try
        {
          sourceValueStore.Value = objectArray;
        }
        catch (Exception)
        {
          throw new ServiceException(Resources.ToolautomationErrorWrongDataType);
        }

        WriteSourceValue(sourceValueStore);
      }
    }

    #endregion

    /// <summary>
    /// Turns a 2-by-n array into {row0, row1} or {row0, row1, n}, copying element by element. It
    /// returns null when the input is not a rank-2 array, has fewer than two elements, or the
    /// store's current value has a length other than two or three.
    /// </summary>
    private Object[] Convert2DArray(Object inputValue, IValueStore valueStore)
    {
      var array = valueStore.Value as Array;
      // Uses the two-element layout when the store holds no array yet.
      var objectLength = 2;
      if (array != null)
      {
        objectLength = array.Length;
      }
      Object[] result = null;
      var inputArray = inputValue as Array;
      if (inputArray != null && inputArray.Rank == 2)
      {
        // Takes the first dimension to be two rows. A 2x4 input has a Length of 8, so len is 4 and
        // columns 0 to 3 of each row are copied.
        var len = inputArray.Length / 2;
        if (inputArray.Length > 1)
        {
          var values1 = new Object[len];
          var values2 = new Object[len];

          for (var j = 0; j < len; j++)
          {
            values1[j] = inputArray.GetValue(0, j);
            values2[j] = inputArray.GetValue(1, j);
          }

          // For example, with a store value of length 3 and a 2x4 input, the result is {row0 with
          // 4 items, row1 with 4 items, 4}.
          switch (objectLength)
          {
            case 2:
              result = new Object[2];
              result[0] = values1;
              result[1] = values2;
              break;
            case 3:
              result = new Object[3];
              result[0] = values1;
              result[1] = values2;
              result[2] = len;
              break;
          }
        }
      }
      return result;
    }

    #region IXaCurveVariable Interface implementation

    /// <summary>
    /// Gets the axis.
    /// </summary>
    Object IXaCurveVariable.Axis
    {
      get
      {
        // A call from a thread that needs marshalling re-enters this same getter through the
        // invoker, which then runs the code below on the STA thread.
        if (this.m_STAInvoker.InvokeRequired)
        {
          var caller = new STAInvoker.STACallWrapper<Object>(() => ((IXaCurveVariable)this).Axis);
          return this.m_STAInvoker.Call(caller);
        }

        // The AutomationFlag scope covers both the validity check and the delegation. An invalid
        // object raises a COMException instead of returning a value.
        using (new AutomationFlag(true))
        {
          if (IsValid)
          {
            return ((IXaCurveVariableInternal)this).Axis;
          }
          else
          {
            throw new COMException("Object is invalid.");
          }
        }
      }
    }

    /// <summary>
    /// Gets the function values.
    /// </summary>
    IXaVectorVariable IXaCurveVariable.FunctionValues
    {
      get
      {
        if (this.m_STAInvoker.InvokeRequired)
        {
          var caller = new STAInvoker.STACallWrapper<IXaVectorVariable>(() => ((IXaCurveVariable)this).FunctionValues);
          return this.m_STAInvoker.Call(caller);
        }

        using (new AutomationFlag(true))
        {
          if (IsValid)
          {
            // Hands out the cached internal vector wrapper through its public interface by a cast.
            return (IXaVectorVariable)((IXaCurveVariableInternal)this).FunctionValues;
          }
          else
          {
            throw new COMException("Object is invalid.");
          }
        }
      }
    }

    /// <summary>
    /// Gets the identifier.
    /// </summary>
    IXaVariableIdentifier IXaCurveVariable.Identifier
    {
      get
      {
        if (this.m_STAInvoker.InvokeRequired)
        {
          var caller = new STAInvoker.STACallWrapper<IXaVariableIdentifier>(() => ((IXaCurveVariable)this).Identifier);
          return this.m_STAInvoker.Call(caller);
        }

        using (new AutomationFlag(true))
        {
          if (IsValid)
          {
            // The identifier comes from the shared base internal interface and is cast to the
            // public identifier type.
            return (IXaVariableIdentifier)((IXaVariableBaseInternal)this).Identifier;
          }
          else
          {
            throw new COMException("Object is invalid.");
          }
        }
      }
    }

    /// <summary>
    /// Gets the type.
    /// </summary>
    VariableType IXaCurveVariable.Type
    {
      get
      {
        if (this.m_STAInvoker.InvokeRequired)
        {
          var caller = new STAInvoker.STACallWrapper<VariableType>(() => ((IXaCurveVariable)this).Type);
          return this.m_STAInvoker.Call(caller);
        }

        using (new AutomationFlag(true))
        {
          if (IsValid)
          {
            return ((IXaVariableBaseInternal)this).Type;
          }
          else
          {
            throw new COMException("Object is invalid.");
          }
        }
      }
    }

    /// <summary>
    /// Gets or sets the source value.
    /// </summary>
    Object IXaCurveVariable.ValueSource
    {
      get
      {
        if (this.m_STAInvoker.InvokeRequired)
        {
          var caller = new STAInvoker.STACallWrapper<Object>(() => ((IXaCurveVariable)this).ValueSource);
          return this.m_STAInvoker.Call(caller);
        }

        using (new AutomationFlag(true))
        {
          if (IsValid)
          {
            return ((IXaVariableBaseInternal)this).ValueSource;
          }
          else
          {
            throw new COMException("Object is invalid.");
          }
        }
      }
      set
      {
        if (this.m_STAInvoker.InvokeRequired)
        {
          // The setter uses the void wrapper and passes the value as the call argument, so it
          // reaches the re-entered setter on the STA thread.
          var caller = new STAInvoker.STACallWrapperVoid<Object>((arg1) => { ((IXaCurveVariable)this).ValueSource = arg1; }
          );
          this.m_STAInvoker.Call(caller, value);
          return;
        }

        using (new AutomationFlag(true))
        {
          if (IsValid)
          {
            ((IXaVariableBaseInternal)this).ValueSource = value;
            return;
          }
          else
          {
            throw new COMException("Object is invalid.");
          }
        }
      }
    }

    /// <summary>
    /// Gets or sets the converted value.
    /// </summary>
    Object IXaCurveVariable.ValueConverted
    {
      get
      {
        if (this.m_STAInvoker.InvokeRequired)
        {
          var caller = new STAInvoker.STACallWrapper<Object>(() => ((IXaCurveVariable)this).ValueConverted);
          return this.m_STAInvoker.Call(caller);
        }

        using (new AutomationFlag(true))
        {
          if (IsValid)
          {
            return ((IXaVariableBaseInternal)this).ValueConverted;
          }
          else
          {
            throw new COMException("Object is invalid.");
          }
        }
      }
      set
      {
        if (this.m_STAInvoker.InvokeRequired)
        {
          var caller = new STAInvoker.STACallWrapperVoid<Object>((arg1) => { ((IXaCurveVariable)this).ValueConverted = arg1; }
          );
          this.m_STAInvoker.Call(caller, value);
          return;
        }

        // Follows the same order as the source setter: marshal, set the flag, check validity, then
        // delegate to the internal converted value.
        using (new AutomationFlag(true))
        {
          if (IsValid)
          {
            ((IXaVariableBaseInternal)this).ValueConverted = value;
            return;
          }
          else
          {
            throw new COMException("Object is invalid.");
          }
        }
      }
    }

    /// <summary>
    /// Gets a value indicating whether variable is writable.
    /// </summary>
    Boolean IXaCurveVariable.IsWritable
    {
      get
      {
        if (this.m_STAInvoker.InvokeRequired)
        {
          var caller = new STAInvoker.STACallWrapper<Boolean>(() => ((IXaCurveVariable)this).IsWritable);
          return this.m_STAInvoker.Call(caller);
        }

        using (new AutomationFlag(true))
        {
          if (IsValid)
          {
            return ((IXaVariableBaseInternal)this).IsWritable;
          }
          else
          {
            throw new COMException("Object is invalid.");
          }
        }
      }
    }

    /// <summary>
    /// Gets a value indicating whether variable is readable.
    /// </summary>
    Boolean IXaCurveVariable.IsReadable
    {
      get
      {
        if (this.m_STAInvoker.InvokeRequired)
        {
          var caller = new STAInvoker.STACallWrapper<Boolean>(() => ((IXaCurveVariable)this).IsReadable);
          return this.m_STAInvoker.Call(caller);
        }

        using (new AutomationFlag(true))
        {
          if (IsValid)
          {
            return ((IXaVariableBaseInternal)this).IsReadable;
          }
          else
          {
            throw new COMException("Object is invalid.");
          }
        }
      }
    }

    #endregion IXaCurveVariable Interface implementation
  }
}
