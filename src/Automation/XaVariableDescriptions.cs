/*
 * Presents a collection of variable descriptions to COM automation clients. Each explicit
 * IXaVariableDescriptions member is a COM entry point: it redirects through the STA invoker when
 * required; otherwise it raises the automation flag, checks IsValid and forwards to the
 * IXaVariableDescriptionsInternal implementation. Count, enumeration and item lookup work on the
 * collection passed to the constructor. Add imports through the variables-management helper, and
 * Contains asks the project helper. Both use Platform, which stays null until it is assigned.
 */
namespace torneTec.VariablesManagementLibrary.Automation
{
    using torneTec.Common.Automation;
    using torneTec.ToolAutomation.ControlDeskNG;
    using torneTec.ToolAutomation.ControlDeskNG.Internal;
    using torneTec.VariablesManagementLibrary.Helpers;
    using torneTec.Common.VariableServicesInterfaces;
    using torneTec.VariablesManagementLibrary.VariableServices;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Implementation of the IXaVariableDescriptions automation interface.
    /// </summary>
    [ComVisible(true), ComDefaultInterface(typeof(IXaVariableDescriptions))]
    public class XaVariableDescriptions : IXaVariableDescriptions, IXaVariableDescriptionsInternal
    {
        /// <summary>
        /// Represents the collection of XA Variable Descriptions.
        /// </summary>
        VmVsVariableDescriptions variableDescriptions;

        /// <summary>
        /// Like the other entry points, this re-invokes itself through m_STAInvoker when
        /// marshalling is required, and an invalid object raises a COMException.
        /// </summary>
        int IXaVariableDescriptions.Count
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<int> d = () => ((IXaVariableDescriptions)this).Count;
                    return m_STAInvoker.Call(d);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (this.IsValid)
                            return ((IXaVariableDescriptionsInternal)this).Count;
                        else
                            throw new COMException("Object is invalid.");
                    }
                }
            }
        }

        IEnumerator IXaVariableDescriptions.GetEnumerator()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapper<IEnumerator> d = () => ((IXaVariableDescriptions)this).GetEnumerator();
                return m_STAInvoker.Call<IEnumerator>(d);
            }
            else
            {
                using (new AutomationFlag(true))
                {
                    if (this.IsValid)
                        return ((IXaVariableDescriptionsInternal)this).GetEnumerator();
                    else
                        throw new COMException("Object is invalid.");
                }
            }
        }

        IXaVariableDescription IXaVariableDescriptions.Item(object Index)
        {
            if (m_STAInvoker.InvokeRequired)
            {
                // The index is passed to the invoker as an argument, so an int or a string reaches
                // the internal Item unchanged.
                STAInvoker.STACallWrapper<IXaVariableDescription, object> d = index => ((IXaVariableDescriptions)this).Item(index);
                return m_STAInvoker.Call(d, Index);
            }
            else
            {
                using (new AutomationFlag(true))
                {
                    if (this.IsValid)
                        return ((IXaVariableDescriptionsInternal)this).Item(Index);
                    else
                        throw new COMException("Object is invalid.");
                }
            }
        }

        bool IXaVariableDescriptions.Contains(string Name)
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapper<bool, string> d = name => ((IXaVariableDescriptions)this).Contains(name);
                return m_STAInvoker.Call(d, Name);
            }
            else
            {
                using (new AutomationFlag(true))
                {
                    if (this.IsValid)
                        return ((IXaVariableDescriptionsInternal)this).Contains(Name);
                    else
                        throw new COMException("Object is invalid.");
                }
            }
        }

        IXaActiveVariableDescription IXaVariableDescriptions.Add(string FullName)
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapper<IXaActiveVariableDescription, string> d = fullName => ((IXaVariableDescriptions)this).Add(fullName);
                return m_STAInvoker.Call(d, FullName);
            }
            else
            {
                using (new AutomationFlag(true))
                {
                    if (this.IsValid)
                        return ((IXaVariableDescriptionsInternal)this).Add(FullName);
                    else
                        throw new COMException("Object is invalid.");
                }
            }
        }

        /// <summary>
        /// Used by the five entry points above. It is declared after them, but as a field
        /// initialiser it runs before the constructor body.
        /// </summary>
        private STAInvoker m_STAInvoker = new STAInvoker();

        /// <summary>
        /// Creates a new instance of XaVariableDescriptions.
        /// </summary>
        /// <param name="variableDescriptions"></param>
        public XaVariableDescriptions(VmVsVariableDescriptions variableDescriptions)
        {
            // The argument must not be null: IsValid reads its AutomationObject on every
            // entry-point call.
            this.variableDescriptions = variableDescriptions;
        }

        /// <summary>
        /// Platform used for identifying the physical endpoint of the VariableDescription.
        /// </summary>
        public string Platform { get; set; }

        /// <summary>
        /// Adds a variable description to a variable descriptions collection.
        /// </summary>
        IXaActiveVariableDescription IXaVariableDescriptionsInternal.Add(string fullName)
        {
            IXaActiveVariableDescription addedVariable = null;
            // Import may return several descriptions or none. Only a result of exactly one is
            // accepted, so a null, empty or multiple result makes Add return null without
            // activating anything.
            IVsVariableDescriptions addedVariables = VariablesManagementHelper.Instance.VariablesManagement.VariableDescriptions.Import(fullName);
            if (addedVariables != null && addedVariables.Count == 1)
            {
                // The imported item is expected to be a VmVsVariableDescription. For any other
                // type the as-cast gives null, and the next call then throws
                // NullReferenceException.
                VmVsVariableDescription addedVariableDescription = addedVariables.Item(0) as VmVsVariableDescription;
                // The platform is assigned before Activate. The returned automation object carries
                // the same Platform and the underlying NIVariableDescription.
                addedVariableDescription.AssignPlatform(this.Platform);
                addedVariableDescription.Activate();
                addedVariable = new XaActiveVariableDescription()
                {
                    Platform = this.Platform,
                    NIVariableDescription = addedVariableDescription.NIVariableDescription
                };
            }
            return addedVariable;
        }

        /// <summary>
        /// Search for a variable description.
        /// </summary>
        bool IXaVariableDescriptionsInternal.Contains(string name)
        {
            // Null and empty names throw an ArgumentException rather than returning false.
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException();
            }

            // Presence is decided by the project helper for this name and Platform. The answer
            // does not come from searching the wrapped collection that Item uses.
            if (ProjectExperimentHelper.Instance.GetNiVariableDescriptionForPlatform(name, this.Platform) == null)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        int IXaVariableDescriptionsInternal.Count
        {
            get
            {
                return variableDescriptions.Count;
            }
        }

        IEnumerator IXaVariableDescriptionsInternal.GetEnumerator()
        {
            return variableDescriptions.GetEnumerator();
        }

        IXaVariableDescription IXaVariableDescriptionsInternal.Item(object index)
        {
            // The result stays null for any index that is neither int nor string, such as a short
            // or a double from a script client.
            IXaVariableDescription variableDescription = null;

            // If an integer consider it an index to the collection.
            if (index is int)
            {
                // An int goes straight to the collection indexer. The result is null when that
                // entry's AutomationObject does not implement IXaVariableDescription.
                variableDescription = variableDescriptions[(int)index].AutomationObject as IXaVariableDescription;
            }

            // If a string consider it as a fullname property.
            if (index is string)
            {
                // A string is compared with == against each description's Information.Name, which
                // is an exact, case-sensitive match. The first match wins, and no match leaves the
                // result null.
                IVsVariableDescription foundVariableDescription = variableDescriptions.FirstOrDefault(vsVariableDescription => vsVariableDescription.VariableDescription.Information.Name == (string)index);
                if (foundVariableDescription != null)
                {
                    variableDescription = foundVariableDescription.AutomationObject as IXaVariableDescription;
                }
            }

            return variableDescription;
        }

        private bool IsValid
        {
            get
            {
                // Validity depends only on the wrapped collection still having an automation
                // object. A null one makes every entry point throw the COMException.
                if (this.variableDescriptions.AutomationObject == null)
                {
                    return false;
                }
                else
                {
                    return true;
                }

            }
        }
    }
}
