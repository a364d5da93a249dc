/*
 * Exposes three settings for what happens when a watched variable description file changes: the
 * behavior choice, whether to download the application image, and whether to force offline mode.
 * The values are not kept in this object. Every accessor reads or writes the shared
 * UserDataManagerHelper.Instance.VariablesManagementProperties, so all instances see the same
 * settings. The internal interface touches those properties directly. The public interface first
 * forwards the call through an STAInvoker when required, then opens an AutomationFlag scope,
 * checks that the properties object exists, and only then delegates to the internal accessor.
 */
using System;
using System.Runtime.InteropServices;
using torneTec.ToolAutomation.ControlDeskNG.Internal;
using torneTec.VariablesManagementLibrary.Interfaces;
using torneTec.ToolAutomation.ControlDeskNG;
using torneTec.VariablesManagementLibrary.Helpers;
using torneTec.Common.Automation;
using torneTec.CmnDSErrorServicesInterfacesLib;

namespace torneTec.VariablesManagementLibrary.Automation
{
    /// <summary>
    /// IXaVariableDescriptionUpdatedAction is the default COM interface, so COM clients go through
    /// the checked accessors below; the unchecked internal accessors are reached only by casting to
    /// IXaVariableDescriptionUpdatedActionInternal.
    /// </summary>
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IXaVariableDescriptionUpdatedAction))]
    public class XaVariableDescriptionUpdatedAction : IXaVariableDescriptionUpdatedActionInternal, IXaVariableDescriptionUpdatedAction
    {
        /// <summary>
        /// Each instance owns its own invoker, and its InvokeRequired decides per call whether a
        /// public accessor is forwarded or runs directly.
        /// </summary>
        private STAInvoker m_STAInvoker = new STAInvoker();

        public XaVariableDescriptionUpdatedAction()
        {
        }

        #region IXaVariableDescriptionUpdatedActionInternal

        /// <summary>
        /// Unchecked pass-through to the stored setting; callers using the public interface reach
        /// it only after IsValid has been confirmed.
        /// </summary>
        bool IXaVariableDescriptionUpdatedActionInternal.DownloadApplicationImage
        {
            get { return UserDataManagerHelper.Instance.VariablesManagementProperties.RebuildVariableDescriptionAction_DownloadApplication; }
            set { UserDataManagerHelper.Instance.VariablesManagementProperties.RebuildVariableDescriptionAction_DownloadApplication = value; }
        }

        /// <summary>
        /// Same unchecked pass-through as DownloadApplicationImage, for the force-offline setting.
        /// </summary>
        bool IXaVariableDescriptionUpdatedActionInternal.ForceOfflineMode
        {
            get { return UserDataManagerHelper.Instance.VariablesManagementProperties.RebuildVariableDescriptionAction_ForceOfflineMode; }
            set { UserDataManagerHelper.Instance.VariablesManagementProperties.RebuildVariableDescriptionAction_ForceOfflineMode = value; }
        }

        UpdateVariableDescriptionBehavior IXaVariableDescriptionUpdatedActionInternal.UpdateVariableDescriptionBehavior
        {
            get
            {
                // DoNothing is the starting value, so a stored action outside the three known
                // cases is reported as DoNothing rather than causing a failure.
                UpdateVariableDescriptionBehavior result = UpdateVariableDescriptionBehavior.UpdateVariableDescriptionBehavior_DoNothing;
                switch (UserDataManagerHelper.Instance.VariablesManagementProperties.RebuildVariableDescriptionAction)
                {
                    case RebuildVariableDescriptionActionEnum.ASK_USER:
                        result = UpdateVariableDescriptionBehavior.UpdateVariableDescriptionBehavior_AskUser;
                        break;
                    case RebuildVariableDescriptionActionEnum.RELOAD_VARIABLE_DESCRIPTION:
                        result = UpdateVariableDescriptionBehavior.UpdateVariableDescriptionBehavior_Reload;
                        break;
                    case RebuildVariableDescriptionActionEnum.DO_NOTHING:
                        result = UpdateVariableDescriptionBehavior.UpdateVariableDescriptionBehavior_DoNothing;
                        break;
                    default:
                        break;
                }
                return result;
            }
            set
            {
                // A value outside the three known members hits default and leaves the stored
                // setting unchanged; no error is raised.
                switch (value)
                {
                    case UpdateVariableDescriptionBehavior.UpdateVariableDescriptionBehavior_AskUser:
                        UserDataManagerHelper.Instance.VariablesManagementProperties.RebuildVariableDescriptionAction = RebuildVariableDescriptionActionEnum.ASK_USER;
                        break;
                    case UpdateVariableDescriptionBehavior.UpdateVariableDescriptionBehavior_Reload:
                        UserDataManagerHelper.Instance.VariablesManagementProperties.RebuildVariableDescriptionAction = RebuildVariableDescriptionActionEnum.RELOAD_VARIABLE_DESCRIPTION;
                        break;
                    case UpdateVariableDescriptionBehavior.UpdateVariableDescriptionBehavior_DoNothing:
                        UserDataManagerHelper.Instance.VariablesManagementProperties.RebuildVariableDescriptionAction = RebuildVariableDescriptionActionEnum.DO_NOTHING;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Checks only that the shared properties object is present, not the individual values.
        /// Every public accessor tests it first, because the internal accessors dereference that
        /// object without checking.
        /// </summary>
        private bool IsValid
        {
            get
            {
                if (UserDataManagerHelper.Instance.VariablesManagementProperties != null)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        #endregion // IXaVariableDescriptionUpdatedActionInternal

        #region IXaVariableDescriptionUpdatedAction

        UpdateVariableDescriptionBehavior IXaVariableDescriptionUpdatedAction.UpdateVariableDescriptionBehavior
        {
            get
            {
                // When InvokeRequired is true, the lambda re-enters this same public getter
                // through the invoker, so the validity check and the read below happen in that
                // second call, and its result is returned unchanged.
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<UpdateVariableDescriptionBehavior> updateVariableDescriptionBehaviorDelegate =
                        () => ((IXaVariableDescriptionUpdatedAction)this).UpdateVariableDescriptionBehavior;
                    return m_STAInvoker.Call(updateVariableDescriptionBehaviorDelegate);
                }
                else
                {
                    // The AutomationFlag scope is disposed when the block ends, including when the
                    // COMException below is thrown.
                    using (new AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            return ((IXaVariableDescriptionUpdatedActionInternal)this).UpdateVariableDescriptionBehavior;
                        }
                        else
                        {
                            // Raised when the shared properties object is null; a COM client sees
                            // it as a failed call.
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
            set
            {
                // The setter mirrors the getter: the value is handed to the invoker as an argument
                // and applied by the re-entered setter.
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<UpdateVariableDescriptionBehavior> updateVariableDescriptionBehaviorDelegate =
                        newValue => ((IXaVariableDescriptionUpdatedAction)this).UpdateVariableDescriptionBehavior = newValue;
                    m_STAInvoker.Call(updateVariableDescriptionBehaviorDelegate, value);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            ((IXaVariableDescriptionUpdatedActionInternal)this).UpdateVariableDescriptionBehavior = value;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        bool IXaVariableDescriptionUpdatedAction.DownloadApplicationImage
        {
            get
            {
                // Same forward-then-check pattern as UpdateVariableDescriptionBehavior; the bool
                // comes straight from the stored setting.
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<bool> downloadApplicationImageDelegate =
                        () => ((IXaVariableDescriptionUpdatedAction)this).DownloadApplicationImage;
                    return m_STAInvoker.Call(downloadApplicationImageDelegate);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            return ((IXaVariableDescriptionUpdatedActionInternal)this).DownloadApplicationImage;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
            set
            {
                // The new value reaches the re-entered setter as the invoker's argument, not
                // through a variable captured by the lambda.
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<bool> downloadApplicationImageDelegate =
                        newValue => ((IXaVariableDescriptionUpdatedAction)this).DownloadApplicationImage = newValue;
                    m_STAInvoker.Call(downloadApplicationImageDelegate, value);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            ((IXaVariableDescriptionUpdatedActionInternal)this).DownloadApplicationImage = value;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        bool IXaVariableDescriptionUpdatedAction.ForceOfflineMode
        {
            get
            {
                // Same pattern again, for the force-offline setting that FileWatcher reads when a
                // reload runs.
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<bool> forceOfflineModeDelegate =
                        () => ((IXaVariableDescriptionUpdatedAction)this).ForceOfflineMode;
                    return m_STAInvoker.Call(forceOfflineModeDelegate);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            return ((IXaVariableDescriptionUpdatedActionInternal)this).ForceOfflineMode;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<bool> forceOfflineModeDelegate =
                        newValue => ((IXaVariableDescriptionUpdatedAction)this).ForceOfflineMode = newValue;
                    m_STAInvoker.Call(forceOfflineModeDelegate, value);
                }
                else
                {
                    // Written values take effect on the next reported file change. FileWatcher
                    // reads these stored settings each time a change arrives, and also uses them
                    // as the initial check box states when it asks the user.
                    using (new AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            ((IXaVariableDescriptionUpdatedActionInternal)this).ForceOfflineMode = value;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        #endregion // IXaVariableDescriptionUpdatedAction
    }
}
