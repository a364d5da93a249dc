using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using torneTec.Common.BasicVarDesc;
using torneTec.Common.VariableServices.VariablesManagement;
using torneTec.Common.VariableServicesInterfaces;
using torneTec.Common.VDConverterManager;
using torneTec.VariablesManagementLibrary.Helpers;
using torneTec.VariablesManagementLibrary.Properties;

using Resources = torneTec.VariablesManagementLibrary.Properties.Resources;

namespace torneTec.VariablesManagementLibrary.VariableServices
{
  /// <summary>
  /// Class for variable descriptions.
  /// </summary>
  [ComVisible(true)]
  [ClassInterface(ClassInterfaceType.None)]
  [ComDefaultInterface(typeof(IVsVariableDescriptionsEx))]
  public class VmVsVariableDescriptionsEx : VsVariableDescriptionsEx, IDisposable
  {
    #region properties

    /// <summary>
    /// Gets the automation object.
    /// </summary>
    /// <value>The automation object.</value>
    public override object AutomationObject
    {
      // This collection has no automation object of its own; the per-platform collections supply
      // one.
      get { return null; }
    }

    #endregion

    #region IVmVariableService implementation

    /// <summary>
    /// Loads the variable descriptions.
    /// </summary>
    public void Load()
    {
      Cursor.Current = Cursors.WaitCursor;

      // Only main descriptions are wrapped. A description whose name already matches an item is
      // skipped, so calling Load again adds no duplicates.
      foreach (VariableDescription variableDescription in VariableDescriptions)
      {
        if (VarDescHelper.Instance.IsMainVariableDescription(variableDescription))
        {
          if (!Contains(variableDescription))
          {
            Add(new VmVsVariableDescription(this, variableDescription));
          }
        }
      }

      Cursor.Current = Cursors.Default;
    }

    /// <summary>
    /// Checks if the collection contains a given VariableDescription.
    /// </summary>
    /// <param name="variableDescription">The VariableDescription instance to check for.</param>
    /// <returns>True if found, false otherwise.</returns>
    protected bool Contains(VariableDescription variableDescription)
    {
      var result = false;
      // Items are matched by display name against the description's name, not by reference.
      foreach (VmVsVariableDescription vcvd in Items)
      {
        if (vcvd.NIVariableDescription.DisplayName == variableDescription.Information.Name)
        {
          result = true;
        }
      }

      return result;
    }

    /// <summary>
    /// Gets the ViewControl object describing a main VariableDescription.
    /// </summary>
    /// <param name="variableDescription">The main VariableDescription object.</param>
    /// <returns>The ViewControl object, if the given VariableDescription object is the main one,
    /// null otherwise.</returns>
    public VmVsVariableDescription GetByVDVariableDescription(VariableDescription variableDescription)
    {
      VmVsVariableDescription result = null;
      // Returns the first item whose display name matches, or null when nothing matches.
      foreach (VmVsVariableDescription vcvd in Items)
      {
        if (vcvd.NIVariableDescription.DisplayName == variableDescription.Information.Name)
        {
          result = vcvd;
          break;
        }
      }

      return result;
    }

    /// <summary>
    /// Gets the ViewControl object describing a VariableDescription specified by an interface.
    /// </summary>
    /// <param name="item">The interface.</param>
    /// <returns>The ViewControl object; null in case of a failure.</returns>
    public VmVsVariableDescription GetByNiVariableDescription(torneTec.ProjectExperimentInternalLib5.IDSNavigatorItem item)
    {
      return GetByName(item.DisplayName);
    }

    /// <summary>
    /// Gets the ViewControl object describing a VariableDescription specified by an interface.
    /// </summary>
    /// <param name="variableDescriptionName">The name of the VariableDescription object.</param>
    /// <returns>The ViewControl object; null in case of a failure.</returns>
    public VmVsVariableDescription GetByName(string variableDescriptionName)
    {
      VmVsVariableDescription result = null;
      foreach (VmVsVariableDescription vcvd in Items)
      {
        if (vcvd.NIVariableDescription.DisplayName == variableDescriptionName)
        {
          result = vcvd;
          break;
        }
      }

      return result;
    }

    #endregion

    #region interfaces implementation

    /// <summary>
    /// Imports the specified file and returns the descriptions of
    /// the newly imported variable descriptions.
    /// </summary>
    /// <param name="fileName">The filename.</param>
    /// <returns>List of IVmVariableDescription.</returns>
    public override IVsVariableDescriptions Import(string fileName)
    {
      var imported = new VmVsVariableDescriptions();
      var converterManager = new VDConverterManagerClass();
      // Options come from the generic definition parser for this file. The empty string is passed
      // as the third argument.
      var converterOptions = converterManager.GetConverterOptions(
        fileName,
        CMParserTypeConstants.cmGenericDefinition,
        "");

      var result = converterManager.Import(VariableDescriptions, fileName, converterOptions);
      // Each imported description goes into this collection and into the returned one as the same
      // instance. Unlike Load, there is no name check here.
      foreach (VariableDescription variableDescription in result)
      {
        var viewControlVd = new VmVsVariableDescription(this, variableDescription);
        Add(viewControlVd);
        imported.Add(viewControlVd);
      }

      return imported;
    }
    #endregion


    /// <summary>
    /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
    /// </summary>
    public override void Dispose()
    {
      // Items are deactivated before the base dispose releases the collection. The database is
      // closed last, after nothing else still uses it.
      foreach (VmVsVariableDescription item in Items)
      {
        item.Deactivate();
      }
      base.Dispose();

      VarDescHelper.Instance.CloseDatabase();
    }

    /// <summary>
    /// Creates the VsVariableDescriptionsEx.
    /// </summary>
    protected override void CreateVsVariableDescriptionsEx()
    {
      VariableDescriptions vdVariableDescriptions = this.VariableDescriptions;
      // Every description is wrapped here, not only the main ones as in Load.
      foreach (VariableDescription item in vdVariableDescriptions)
      {
        VmVsVariableDescription myVariableDescription = new VmVsVariableDescription(this, item);
        this.Add(myVariableDescription);
      }
    }
  }
}
