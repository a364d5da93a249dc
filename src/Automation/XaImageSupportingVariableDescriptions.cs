/*
 * Exposes a COM automation collection of variable descriptions, where a description can also be
 * added together with an image. Each interface member follows one sequence. If the STAInvoker
 * reports that the call must be marshalled, the same member is invoked again through it. Otherwise
 * an AutomationFlag scope is opened, IsValid is checked, and the work is handed to an internal
 * interface, with a COMException when the object is not valid. Platform is a plain auto-property
 * with no checks.
 */
using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.InteropServices;
using System.Collections.Generic;

using torneTec.Common.Automation;
using torneTec.ToolAutomation.ControlDeskNG;
using torneTec.ToolAutomation.ControlDeskNG.Internal;
using torneTec.VariablesManagementLibrary.Automation.Interfaces;
using torneTec.VariablesManagementLibrary.Helpers;

namespace torneTec.VariablesManagementLibrary.Automation
{
  /// <summary>
  /// Class representing a list of variable descriptions with images
  /// </summary>
  [ComVisible(true)]
  [ComDefaultInterface(typeof(IXaImageSupportingVariableDescriptions))]
  public partial class XaImageSupportingVariableDescriptions : IXaImageSupportingVariableDescriptionsInternal, IXaImageSupportingVariableDescriptions
  {
    /// <summary>
    /// Each member asks this invoker whether the call must be forwarded to the STA thread before it
    /// runs.
    /// </summary>
    private STAInvoker m_STAInvoker = new STAInvoker();

    /// <summary>
    /// Gets or sets the target platform.
    /// </summary>
    /// <value>
    /// The target platform.
    /// </value>
    public String Platform { get; set; }

    /// <summary>
    /// Gets a value indicating whether this object is valid.
    /// </summary>
    private Boolean IsValid
    {
      // Returns a constant false, so each guarded member below reaches its COMException branch.
      get { return false; }
    }

    #region IXaImageSupportingVariableDescriptions Interface implementation

    /// <summary>
    /// Gets the number of variable descriptions.
    /// </summary>
    Int32 IXaImageSupportingVariableDescriptions.Count
    {
      get
      {
        if (this.m_STAInvoker.InvokeRequired)
        {
          // The wrapped lambda calls this same member again, so the full check sequence runs anew
          // on the STA thread.
          var caller = new STAInvoker.STACallWrapper<Int32>(() => ((IXaImageSupportingVariableDescriptions)this).Count);
          return this.m_STAInvoker.Call(caller);
        }

        using (new AutomationFlag(true))
        {
          if (IsValid)
          {
            return ((IXaVariableDescriptionsInternal)this).Count;
          }
          else
          {
            throw new COMException("Object is invalid.");
          }
        }
      }
    }

    /// <summary>
    /// Adds a variable description together with an image.
    /// </summary>
    IXaActiveVariableDescription IXaImageSupportingVariableDescriptions.AddWithImage(String FullName, String ImageFullName)
    {
      if (this.m_STAInvoker.InvokeRequired)
      {
        // Both strings travel as invoker arguments, and the marshalled result is cast back to the
        // active description type.
        var caller = new STAInvoker.STACallWrapper<IXaActiveVariableDescription, String, String>(
          (fullName, imageFullName) => ((IXaImageSupportingVariableDescriptions)this).AddWithImage(fullName, imageFullName));
        return (IXaActiveVariableDescription)this.m_STAInvoker.Call(caller, FullName, ImageFullName);
      }

      using (new AutomationFlag(true))
      {
        if (IsValid)
        {
          // Delegates to the image-aware internal AddWithImage, while the other members delegate
          // to the plain descriptions internal interface.
          return ((IXaImageSupportingVariableDescriptionsInternal)this).AddWithImage(FullName, ImageFullName);
        }
        else
        {
          throw new COMException("Object is invalid.");
        }
      }
    }

    /// <summary>
    /// Gets an enumerator over the variable descriptions.
    /// </summary>
    IEnumerator IXaImageSupportingVariableDescriptions.GetEnumerator()
    {
      if (this.m_STAInvoker.InvokeRequired)
      {
        var caller = new STAInvoker.STACallWrapper<IEnumerator>(() => ((IXaImageSupportingVariableDescriptions)this).GetEnumerator());
        return this.m_STAInvoker.Call(caller);
      }

      using (new AutomationFlag(true))
      {
        if (IsValid)
        {
          // The enumerator is created inside the AutomationFlag scope, but the caller enumerates
          // it after the scope has been disposed.
          return ((IXaVariableDescriptionsInternal)this).GetEnumerator();
        }
        else
        {
          throw new COMException("Object is invalid.");
        }
      }
    }

    /// <summary>
    /// Gets the variable description at the given index.
    /// </summary>
    IXaVariableDescription IXaImageSupportingVariableDescriptions.Item(Object Index)
    {
      if (this.m_STAInvoker.InvokeRequired)
      {
        // The index is typed as object, so it is passed through to the internal Item unchanged.
        var caller = new STAInvoker.STACallWrapper<IXaVariableDescription, Object>(
          (index) => ((IXaImageSupportingVariableDescriptions)this).Item(index));
        return (IXaVariableDescription)this.m_STAInvoker.Call(caller, Index);
      }

      using (new AutomationFlag(true))
      {
        if (IsValid)
        {
          return ((IXaVariableDescriptionsInternal)this).Item(Index);
        }
        else
        {
          throw new COMException("Object is invalid.");
        }
      }
    }

    /// <summary>
    /// Checks whether a variable description with the given name exists.
    /// </summary>
    Boolean IXaImageSupportingVariableDescriptions.Contains(String Name)
    {
      if (this.m_STAInvoker.InvokeRequired)
      {
        var caller = new STAInvoker.STACallWrapper<Boolean, String>(
          (name) => ((IXaImageSupportingVariableDescriptions)this).Contains(name));
        // The marshalled result is cast back to Boolean before it is returned.
        return (Boolean)this.m_STAInvoker.Call(caller, Name);
      }

      using (new AutomationFlag(true))
      {
        if (IsValid)
        {
          return ((IXaVariableDescriptionsInternal)this).Contains(Name);
        }
        else
        {
          throw new COMException("Object is invalid.");
        }
      }
    }

    /// <summary>
    /// Adds a variable description.
    /// </summary>
    IXaActiveVariableDescription IXaImageSupportingVariableDescriptions.Add(String FullName)
    {
      if (this.m_STAInvoker.InvokeRequired)
      {
        var caller = new STAInvoker.STACallWrapper<IXaActiveVariableDescription, String>(
          (fullName) => ((IXaImageSupportingVariableDescriptions)this).Add(fullName));
        return (IXaActiveVariableDescription)this.m_STAInvoker.Call(caller, FullName);
      }

      using (new AutomationFlag(true))
      {
        if (IsValid)
        {
          // Plain Add takes only the full name and goes through the descriptions internal
          // interface, unlike AddWithImage.
          return ((IXaVariableDescriptionsInternal)this).Add(FullName);
        }
        else
        {
          throw new COMException("Object is invalid.");
        }
      }
    }

    #endregion IXaImageSupportingVariableDescriptions Interface implementation
  }
}
