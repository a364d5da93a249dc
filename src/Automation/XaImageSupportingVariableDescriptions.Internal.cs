/*
 * Exposes the platform's variable descriptions to automation by forwarding each internal
 * collection call to a wrapper over the descriptions that the variables management keeps for
 * Platform. AddWithImage adds the file through that same forwarded Add. If a description comes
 * back, it attaches the image path as an ApplicationImage related file to whichever description is
 * last in the helper's VariableDescriptions.Items at that moment.
 */
using System;
using System.Collections;
using System.Linq;

using torneTec.Common.BasicVarDesc;
using torneTec.ToolAutomation.ControlDeskNG;
using torneTec.ToolAutomation.ControlDeskNG.Internal;
using torneTec.VariablesManagementLibrary.Automation.Interfaces;
using torneTec.VariablesManagementLibrary.Helpers;
using torneTec.VariablesManagementLibrary.VariableServices;

namespace torneTec.VariablesManagementLibrary.Automation
{
  public partial class XaImageSupportingVariableDescriptions
  {
    #region IXaImageSupportingVariableDescriptionsInternal Interface implementation

    /// <summary>
    /// The variable descriptions of the platform.
    /// </summary>
    private IXaVariableDescriptionsInternal PlatformVariableDescriptions
    {
      // Each read builds a new wrapper, so nothing is cached between calls. The as cast yields
      // null when the platform's descriptions are of another type, and the wrapper then receives
      // null.
      get
      {
        VmVsVariableDescriptions variableDescriptions =
          VariablesManagementHelper.Instance.VariablesManagement.GetVariableDescriptionsForPlatform(Platform) as VmVsVariableDescriptions;
        return new XaVariableDescriptions(variableDescriptions) { Platform = Platform };
      }
    }

    Int32 IXaVariableDescriptionsInternal.Count
    {
      get { return PlatformVariableDescriptions.Count; }
    }

    IEnumerator IXaVariableDescriptionsInternal.GetEnumerator()
    {
      return PlatformVariableDescriptions.GetEnumerator();
    }

    IXaVariableDescription IXaVariableDescriptionsInternal.Item(Object index)
    {
      return PlatformVariableDescriptions.Item(index);
    }

    Boolean IXaVariableDescriptionsInternal.Contains(String name)
    {
      return PlatformVariableDescriptions.Contains(name);
    }

    IXaActiveVariableDescription IXaVariableDescriptionsInternal.Add(String fullName)
    {
      return PlatformVariableDescriptions.Add(fullName);
    }

    IXaActiveVariableDescription IXaImageSupportingVariableDescriptionsInternal.AddWithImage(String fullName, String imageFullName)
    {
      // The cast reaches the explicitly implemented Add, which cannot be called through this
      // directly.
      IXaActiveVariableDescription addedVariable = ((IXaVariableDescriptionsInternal)this).Add(fullName);
      // A null result from Add skips the image step and is returned as is.
      if (addedVariable != null)
      {
        IVDRelatedFile imageFile = new RelatedFileClass();
        imageFile.FilePathName = imageFullName;
        imageFile.FileType = "ApplicationImage";
        // Last() throws InvalidOperationException if Items is empty.
        VariablesManagementHelper.Instance.VariableDescriptions.Items.Last().VariableDescription.RelatedFiles.Add(imageFile);
      }
      return addedVariable;
    }

    #endregion IXaImageSupportingVariableDescriptionsInternal Interface implementation
  }
}
