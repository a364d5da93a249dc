/*
 * Gives COM automation clients the naming details of a variable: its unique name, a platform name,
 * and raster and storage names. Each public IXaVariableIdentifier getter either routes through the
 * instance's STAInvoker by building a delegate to itself by name, or, on the direct path, sets an
 * AutomationFlag, checks IsValid and forwards to the matching IXaVariableIdentifierInternal
 * getter. The internal getters read the wrapped variable description, and the raster and storage
 * names are always empty strings.
 */
using System;
using System.Runtime.InteropServices;
using torneTec.Common.Automation;
using torneTec.Common.BasicVarDesc;
using torneTec.ToolAutomation.ControlDeskNG;
using torneTec.ToolAutomation.ControlDeskNG.Internal;

namespace torneTec.VariablesManagementLibrary.Automation
{
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IXaVariableIdentifier))]
    [ComVisible(true)]
    public class XaVariableIdentifier : IXaVariableIdentifier, IXaVariableIdentifierInternal
    {
        /// <summary>
        /// Set once in the constructor. IsValid checks both this reference and its
        /// VariableDescription before any public getter reads them.
        /// </summary>
        private readonly IVDVariable variableDescriptionElement;
        private STAInvoker m_STAInvoker = new STAInvoker();

        #region Constructor
        public XaVariableIdentifier(IVDVariable varDescVariable)
        {
            variableDescriptionElement = varDescVariable;
        }
        #endregion

        #region IXaVariableIdentifier Members

        string IXaVariableIdentifier.UniqueName
        {
            [ComVisible(false)]
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // The name string must match the explicit accessor's name exactly, namespace
                    // and interface included. A mismatch makes Delegate.CreateDelegate throw
                    // ArgumentException whenever an invoke is required.
                    STAInvoker.STACallWrapper<System.String> wrapper =
                        (STAInvoker.STACallWrapper<System.String>)
                        Delegate.CreateDelegate
                          (typeof(STAInvoker.STACallWrapper<System.String>), this,
                           "torneTec.ToolAutomation.ControlDeskNG.IXaVariableIdentifier.get_UniqueName");
                    return m_STAInvoker.Call(wrapper);
                }
                else
                {
                    // AutomationFlag is disposed on leaving the block, whether by return or by the
                    // exception.
                    using (new AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            return ((IXaVariableIdentifierInternal) this).UniqueName;
                        }
                        else
                        {
                            // An identifier built on a null variable, or on one whose
                            // VariableDescription is null, ends here on every public getter.
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        string IXaVariableIdentifier.PlatformName
        {
            [ComVisible(false)]
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<System.String> wrapper =
                        (STAInvoker.STACallWrapper<System.String>)
                        Delegate.CreateDelegate
                          (typeof(STAInvoker.STACallWrapper<System.String>), this,
                           "torneTec.ToolAutomation.ControlDeskNG.IXaVariableIdentifier.get_PlatformName");
                    return m_STAInvoker.Call(wrapper);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            return ((IXaVariableIdentifierInternal) this).PlatformName;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        string IXaVariableIdentifier.RasterName
        {
            [ComVisible(false)]
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<System.String> wrapper =
                        (STAInvoker.STACallWrapper<System.String>)
                        Delegate.CreateDelegate
                          (typeof(STAInvoker.STACallWrapper<System.String>), this,
                           "torneTec.ToolAutomation.ControlDeskNG.IXaVariableIdentifier.get_RasterName");
                    return m_STAInvoker.Call(wrapper);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            return ((IXaVariableIdentifierInternal) this).RasterName;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        string IXaVariableIdentifier.StorageName
        {
            [ComVisible(false)]
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<System.String> wrapper =
                        (STAInvoker.STACallWrapper<System.String>)
                        Delegate.CreateDelegate
                          (typeof(STAInvoker.STACallWrapper<System.String>), this,
                           "torneTec.ToolAutomation.ControlDeskNG.IXaVariableIdentifier.get_StorageName");
                    return m_STAInvoker.Call(wrapper);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            return ((IXaVariableIdentifierInternal) this).StorageName;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        #endregion

        #region IXaVariableIdentifierInternal Members

        /// <summary>
        /// Uses the first IVDDeviceInfo found among the description's user data objects; the break
        /// ignores any later ones. Returns an empty string when the description is not IVDUserData
        /// or holds no device info. This getter makes no validity check, so a direct caller must
        /// ensure variableDescriptionElement is not null.
        /// </summary>
        string IXaVariableIdentifierInternal.PlatformName
        {
            get
            {
                string returnValue = "";
                var varDescUserData = variableDescriptionElement.VariableDescription as IVDUserData;

                if (varDescUserData != null)
                {
                    // Entries of other types are skipped by the as cast rather than rejected.
                    var dataObjects = varDescUserData.DataObjects;

                    foreach (object element in dataObjects)
                    {
                        var deviceInfo = element as IVDDeviceInfo;

                        if (deviceInfo != null)
                        {
                            returnValue = deviceInfo.Name;

                            break;
                        }
                    }
                }
                
                return returnValue;
            }
        }

        /// <summary>
        /// Always empty, but the public getter still throws for an invalid object before returning
        /// it.
        /// </summary>
        string IXaVariableIdentifierInternal.RasterName
        {
            get
            {
                return "";
            }
        }

        string IXaVariableIdentifierInternal.StorageName
        {
            get
            {
                return "";
            }
        }

        /// <summary>
        /// Passed through from the variable description with no fallback.
        /// </summary>
        string IXaVariableIdentifierInternal.UniqueName
        {
            get
            {
                return variableDescriptionElement.UniqueName;
            }
        }

        #endregion

        #region Protected Methods
        /// <summary>
        /// True only when both the variable and its VariableDescription exist. The public getters
        /// test this before forwarding, so through them the internal getters never see a null
        /// description.
        /// </summary>
        protected bool IsValid
        {
            get
            {
                return variableDescriptionElement != null && variableDescriptionElement.VariableDescription != null;
            }
        }
        #endregion
    }
}
