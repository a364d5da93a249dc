using System;
using System.Collections;
using System.Runtime.InteropServices;
using torneTec.Common.Automation;
using torneTec.Common.BasicVarDesc;
using torneTec.ToolAutomation.ControlDeskNG;
using torneTec.ToolAutomation.ControlDeskNG.Internal;
using torneTec.VariablesManagementLibrary.Helpers;
using torneTec.VariablesManagementLibrary.Properties;

namespace torneTec.VariablesManagementLibrary.Automation
{
   /// <summary>
   /// Provides access to the variable collection.
   /// </summary>
   [ClassInterface(ClassInterfaceType.None)]
   [ComDefaultInterface(typeof(IXaVariables))]
   [ComVisible(true)]
   public class XaVariables : IXaVariablesInternal, IXaVariables
   {
      private readonly STAInvoker m_STAInvoker = new STAInvoker();

      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="variables">Variable collection to be wrapped.</param>
      public XaVariables(IVDVariables variables)
      {
         VDVariables = variables;
      }

      /// <summary>
      /// Returns the variable collection wrapped by this object.
      /// </summary>
      public IVDVariables VDVariables { get; private set; }

      /// <summary>
      /// Checks whether the collection contains a specified variable.
      /// </summary>
      /// <param name="uniqueName">The unique name of the variable within the ECU. See V_ECUUniqueVariableName.</param>
      /// <returns>TRUE if the variable with the unique name exists, else FALSE</returns>
      public bool Contains(string uniqueName)
      {
         // No type check is made, so Contains can be true while Item returns null for a type
         // CreateVariableFacade does not map.
         return (null != VDVariables.Item(uniqueName));
      }

      #region IXaVariables Members

      /// <summary>
      /// Returns the number of variables stored in the collection.
      /// </summary>
      public long Count
      {
         get { return VDVariables.Count; }
      }

      /// <summary>
      /// Provides an enumerator for iterating over the elements of the
      /// variable collection.
      /// </summary>
      public IEnumerator GetEnumerator()
      {
         // Enumeration goes through XaVariablesEnumerator over the raw collection.
         return new XaVariablesEnumerator(VDVariables);
      }

      /// <summary>
      /// Provides indexed access to the variables stored in the collection.
      /// </summary>
      /// <param name="identifier">
      /// The identifier of the variable, either the 0-based integer index
      /// position into the enumeration or the unique name of the variable.
      /// </param>
      /// <returns>The variable at the specified index in the enumeration.</returns>
      public object Item(object identifier)
      {
         // Strings pass through as unique names. Anything else is converted to Int32, which rounds
         // to even: 2.6 gives index 3 and 2.5 gives index 2. A null identifier converts to 0 and
         // so selects the first variable.
         if (!(identifier is string))
         {
            try
            {
               identifier = Convert.ToInt32(identifier);
            }
            catch (InvalidCastException)
            {
               throw new ServiceException(Resources.ToolautomationErrorOnlyStringsAndIntegers);
            }
            catch (OverflowException)
            {
               throw new ServiceException(Resources.ToolautomationErrorOnlyStringsAndIntegers);
            }
         }

         object result;
         IVDVariable variable = VDVariables.Item(identifier);
         if (variable != null)
         {
            result = CreateVariableFacade(variable);
         }
         else
         {
            // A null lookup result, whether by name or by index, surfaces as
            // IndexOutOfRangeException rather than null.
            throw new IndexOutOfRangeException();
         }

         return result;
      }

      /// <summary>
      /// Creates the appropriate automation object wrapper for a given VarDesc variable.
      /// </summary>
      /// <param name="variable">A VarDesc variable object.</param>
      public static object CreateVariableFacade(IVDVariable variable)
      {
         object result = null;

         if (variable != null)
         {
            // Types not listed here yield null. So does a VAR_COMMON_AXIS variable that does not
            // implement IVDSharedAxis.
            switch (variable.Type)
            {
               case VDVariableTypeConstants.VAR_PARAMETER:
                  result = new XaParameterVariable(variable);
                  break;
               case VDVariableTypeConstants.VAR_MEASUREMENT:
                  result = new XaMeasurementVariable(variable);
                  break;
               case VDVariableTypeConstants.VAR_CALCULATED:
                  result = new XaCalculatedVariable(variable);
                  break;
               case VDVariableTypeConstants.VAR_STRING:
                  result = new XaStringVariable(variable);
                  break;
               case VDVariableTypeConstants.VAR_CURVE:
                  result = new XaCurveVariable(variable);
                  break;
               case VDVariableTypeConstants.VAR_CHARACTISTIC_MAP:
                  result = new XaMapVariable(variable);
                  break;
               case VDVariableTypeConstants.VAR_MEASUREMENT_MATRIX:
                  result = new XaMeasurementArrayVariable(variable);
                  break;
               case VDVariableTypeConstants.VAR_COMMON_AXIS:
                  {
                     var sharedAxis = variable as IVDSharedAxis;
                     if (sharedAxis != null)
                     {
                        result = new XaCommonAxisVariable(sharedAxis);
                     }
                  }
                  break;
               case VDVariableTypeConstants.VAR_BLOCK:
                  result = new XaValueBlockVariable(variable);
                  break;
            }
         }
         return result;
      }

      private bool IsValid
      {
         get
         {
            // An empty collection counts as valid. A non-empty one is judged only by its first
            // item having a VariableDescription; later items are not checked.
            bool isValid = false;
            if (VDVariables != null)
            {
               if (VDVariables.Count > 0)
               {
                  IVDVariable variable = VDVariables.Item(0);
                  if (variable != null && variable.VariableDescription != null)
                  {
                     isValid = true;
                  }
               }
               else
               {
                  isValid = true;
               }
            }
            return isValid;
         }
      }

      /// <summary>
      /// The public members serve IXaVariablesInternal. These explicit members add STA dispatch and
      /// the validity check, then delegate to them.
      /// </summary>
      long IXaVariables.Count
      {
         get
         {
            if (m_STAInvoker.InvokeRequired)
            {
               STAInvoker.STACallWrapper<long> wrapper = () => (this as IXaVariables).Count;
               return m_STAInvoker.Call(wrapper);
            }

            // The flag is disposed on both the return path and the COMException path.
            using (new AutomationFlag(true))
            {
               if (IsValid)
               {
                  return (this as IXaVariablesInternal).Count;
               }
               throw new COMException("Object is invalid.");
            }
         }
      }

      IEnumerator IXaVariables.GetEnumerator()
      {
         if (m_STAInvoker.InvokeRequired)
         {
            STAInvoker.STACallWrapper<IEnumerator> wrapper = () => (this as IXaVariables).GetEnumerator();
            return m_STAInvoker.Call(wrapper);
         }

         using (new AutomationFlag(true))
         {
            if (IsValid)
            {
               return (this as IXaVariablesInternal).GetEnumerator();
            }
            throw new COMException("Object is invalid.");
         }
      }

      object IXaVariables.Item(object Identifier)
      {
         if (m_STAInvoker.InvokeRequired)
         {
            // The identifier goes to the invoker as an argument, and the lambda calls this member
            // again on the STA thread.
            STAInvoker.STACallWrapper<object, object> wrapper = o => (this as IXaVariables).Item(o);
            return m_STAInvoker.Call(wrapper, Identifier);
         }

         using (new AutomationFlag(true))
         {
            if (IsValid)
            {
               return (this as IXaVariablesInternal).Item(Identifier);
            }
            throw new COMException("Object is invalid.");
         }
      }

      bool IXaVariables.Contains(string UniqueName)
      {
         if (m_STAInvoker.InvokeRequired)
         {
            STAInvoker.STACallWrapper<bool, string> wrapper = name => (this as IXaVariables).Contains(name);
            return m_STAInvoker.Call(wrapper, UniqueName);
         }

         using (new AutomationFlag(true))
         {
            if (IsValid)
            {
               return (this as IXaVariablesInternal).Contains(UniqueName);
            }
            throw new COMException("Object is invalid.");
         }
      }

      #endregion
   }
}
