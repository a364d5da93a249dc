namespace torneTec.VariablesManagementLibrary.Helpers
{
  using System;
  using System.IO;
  using torneTec.Common;
  using torneTec.Common.BasicVarDesc;
  using torneTec.Common.InterfaceDefinitions.DeviceInterfacesLib;
  using torneTec.Common.Types.Utilities;
  using torneTec.GlobalStateManagerInternalLib5;
  using torneTec.InterfaceDefinitions.PlatformManagement;
  using torneTec.ProjectExperimentInternalLib5;
  using platformMgt = torneTec.VariablesManagementLibrary.Helpers.PlatformManagementHelper;

  /// <summary>
  ///Base class to communicate with GlobalStateManager
  /// </summary>
  internal class GlobalStateManagerHelper : IGlobalStateDataSinkEx
  {
    /// <summary>
    /// Global state manager as a singleton.
    /// </summary>
    private static GlobalStateManagerHelper globalStateManager;

    /// <summary>
    /// The Global State Manager Interface.
    /// </summary>
    private _GlobalStateManager2 globalStateManagerInterface;

    /// <summary>
    /// Cookie for "advise" connections to global state manager.
    /// </summary>
    private int globalStateCCPointCookie = -1;

    /// <summary>
    /// Constructor.
    /// </summary>
    public GlobalStateManagerHelper()
    {
      // Always true here, so each new helper looks up the service again. The result is null when
      // the service does not implement _GlobalStateManager2, and every later call through it then
      // throws.
      if (globalStateManagerInterface == null)
      {
        globalStateManagerInterface = ServiceAccess.GetService<_GlobalStateManager>() as _GlobalStateManager2;
      }
    }

    /// <summary>
    /// Gets the Global State Manager as a singleton.
    /// </summary>
    public static GlobalStateManagerHelper Instance
    {
      get
      {
        // Created lazily on first access and without locking. Unadvise clears this field, so the
        // next access builds a new helper with a fresh service lookup.
        if (globalStateManager == null)
        {
          globalStateManager = new GlobalStateManagerHelper();
        }
        return globalStateManager;
      }
    }


    /// <summary>
    /// Terminates the helper.
    /// </summary>
    public void Terminate()
    {
      // Unadvise must run while the interface is still set, because it reaches the connection
      // point through it.
      Unadvise();
      globalStateManagerInterface = null;
    }

    /// <summary>
    /// Initializing Advice on GSM
    /// </summary>
    public void Advise()
    {
      // Subscribes only to GSM_ACTIVEVR. The returned cookie is kept so that Unadvise can release
      // exactly this connection.
      IGlobalStateCCPoint globalStateCCPoint = globalStateManagerInterface as IGlobalStateCCPoint;
      Guid globalStateDataSinkExGUID = typeof(IGlobalStateDataSinkEx).GUID;
      // priority is set high (25000) to be called before DSPEDManagement etc.
      globalStateCCPoint.AdviseForState(ref globalStateDataSinkExGUID, this, (int)GSMConstants.GSM_ACTIVEVR, 25000, out globalStateCCPointCookie);
    }

    /// <summary>
    /// Destroying Advice on GSM
    /// </summary>
    public void Unadvise()
    {
      // This interface (COM+ interface) must not be used anymore if the PluginContainer has been uninitialized.
      // If not, COM+ object or variables will not be able to be deleted because GlobalStateManager has already been shut down.
      IGlobalStateCCPoint globalStateCCPoint = globalStateManagerInterface as IGlobalStateCCPoint;
      // When the interface was already cleared, there is no connection to release.
      if (globalStateCCPoint != null)
      {
        globalStateCCPoint.UnadviseState(globalStateCCPointCookie);
        globalStateCCPoint = null;
        // -1 marks that no connection is held.
        globalStateCCPointCookie = -1;
      }

      globalStateManagerInterface = null;
      // Drops the static singleton, so Instance creates a new helper on its next use.
      globalStateManager = null;
    }

    #region GlobalStateManager Callback implementements
    /// <summary>
    /// Event notification from the GlobalStateManager about a post-state change
    /// * The event  is received after the globalstate has changed
    /// </summary>
    /// <param name="stateID">ID of the changed state</param>
    /// <param name="newValue">newValue to which the state is changed</param>
    /// <param name="oldValue">OldValue from which the state is changed</param>
    /// <param name="param1">Additional param like the SWversion which should be activated</param>
    /// <param name="param2">Currently unused param</param>
    /// <param name="param3">Currently unused param</param>
    /// <param name="successState">Returned parameter containt the changing state sucess </param>
    public void OnPostStateChange(int stateID, int newValue, int oldValue, object param1, object param2, object param3, out int successState)
    {
      // Always reports 0 and takes no action on the change.
      successState = 0;
    }

    /// <summary>
    /// Event notification from the GlobalStateManager about a pre-state change
    /// * This event is received before the global state has really changed
    /// </summary>
    /// <param name="stateID">ID of the changed state</param>
    /// <param name="newValue">NewValue to which the state should be changed</param>
    /// <param name="oldValue">OldValue from which the state should be changed</param>
    /// <param name="param1">Additional param like the SWversion which should be activated</param>
    /// <param name="param2">Currently unused param</param>
    /// <param name="param3">Currently unused param</param>
    /// <param name="successState">Returned parameter containt the changing state sucess </param>
    public void OnPreStateChange(int stateID, int newValue, int oldValue, object param1, object param2, object param3, out int successState)
    {
      // Always reports 0 and takes no action on the change.
      successState = 0;
    }

    /// <summary>
    /// Event notification when a state change request arrives, but before the pre-state change is sent
    /// The implementor can deny this request, by setting successState=1
    /// </summary>
    /// <param name="stateID">the state id</param>
    /// <param name="newValue">new value of the state change</param>
    /// <param name="oldValue">old value of the state change</param>
    /// <param name="param1">Additional param like the SWversion which should be activated</param>
    /// <param name="param2">Currently unused param</param>
    /// <param name="param3">Currently unused param</param>
    /// <param name="successState">the result of the request</param>
    public void OnStateChange(int stateID, int newValue, int oldValue, object param1, object param2, object param3, out int successState)
    {
      // Always 0, so this helper never denies a state change request; per the summary above, 1
      // would deny it.
      successState = 0;
    }

    /// <summary>
    /// Checks two files for equality.
    /// </summary>
    /// <param name="first">The first.</param>
    /// <param name="second">The second.</param>
    /// <returns></returns>
    protected bool FilesAreEqual(FileInfo first, FileInfo second)
    {
      int BYTES_TO_READ = sizeof(Int64);

      // Files of different length are unequal without reading them.
      if (first.Length != second.Length)
      {
        return false;
      }

      // The number of 8-byte reads, rounded up. For example, 20 bytes needs ceil(20 / 8) = 3
      // reads, and two empty files need 0 reads and compare equal.
      int iterations = (int)Math.Ceiling((double)first.Length / BYTES_TO_READ);

      using (FileStream fs1 = first.OpenRead())
      using (FileStream fs2 = second.OpenRead())
      {
        byte[] one = new byte[BYTES_TO_READ];
        byte[] two = new byte[BYTES_TO_READ];

        for (int i = 0; i < iterations; i++)
        {
          fs1.Read(one, 0, BYTES_TO_READ);
          fs2.Read(two, 0, BYTES_TO_READ);

          // On the last partial read, both buffers still hold bytes from the previous read past
          // the new data. Those bytes are equal in both files up to this point, so they do not
          // change the result.
          if (BitConverter.ToInt64(one, 0) != BitConverter.ToInt64(two, 0))
          {
            return false;
          }
        }
      }

      return true;
    }
    #endregion

    #region global notification setter methods
    /// <summary>
    /// Sends global notification.
    /// </summary>
    /// <param name="notifyID">The notify ID.</param>
    /// <param name="param1">The first parameter of the notification.</param>
    /// <param name="param2">The second parameter of the notification.</param>
    /// <param name="param3">The third parameter of the notification.</param>
    public void SendGlobalNotification(int notifyID, object param1, object param2, object param3)
    {
      // Null parameters are passed on unchanged. They marshal as empty VARIANTs.
      globalStateManagerInterface.SendGlobalNotification(notifyID, param1, param2, param3);
    }

    /// <summary>
    /// Sends the global notification new variable description.
    /// </summary>
    /// <param name="vdVariableDescription">The vd variable description.</param>
    /// <param name="platformName">Name of the platform.</param>
    /// <param name="niNavigatorItem">The nivariable descriptions.</param>
    public void SendGlobalNotificationNewVariableDescription(IVDVariableDescription vdVariableDescription, string platformName, IDSNavigatorItem6 niNavigatorItem)
    {
      String vdName = vdVariableDescription.Information.Name;

      //ApplicationImage-handling (if the app file is not available, the hex file will be extracted to that app
      VarDescHelper.Instance.SetVdApplicationImage(vdVariableDescription);

      IDSNavigatorItem6 niEcuImage = ProjectExperimentHelper.Instance.GetNiEcuImage(vdVariableDescription);

      if (niEcuImage != null)
      {
        _Device platform = platformMgt.GetPlatform(platformName);

        if (platform != null)
        {
          // The path is StoragePath, a backslash, then Name. For example, "Images" and "a.hex"
          // give "Images\a.hex". A platform that is not found is skipped without error.
          platform.ECUImageFilePath = niEcuImage.StoragePath + "\\" + niEcuImage.Name;
        }
      }


      // The device info is inserted before the notification, so receivers already find it and the
      // ECU image path in place.
      platformMgt.DeviceCoordinator.InsertDeviceInfo(platformName, vdVariableDescription);
      SendGlobalNotification(Convert.ToInt32(GSMExternEventKindConstants.GSMFireExtern_NewVariableDescription), platformName,
                            vdVariableDescription, niNavigatorItem);
    }

    /// <summary>
    /// Sends the notification of a new sub variable description of a group variable description.
    /// </summary>
    /// <param name="subVariableDescription">The sub variable description.</param>
    /// <param name="platformName">The platform name of the sub variable description.</param>
    /// <param name="groupVariableDescription">The group variable description that holds it.</param>
    /// <param name="niNavigatorItem">The navigator item of the sub variable description.</param>
    public void SendGlobalNotificationNewSubVariableDescription(IVDVariableDescription subVariableDescription, string platformName, IVDVariableDescription groupVariableDescription, IDSNavigatorItem6 niNavigatorItem)
    {
      //ApplicationImage-handling: the sub variable description uses the ECU image of its group
      IDSNavigatorItem6 niEcuImage = ProjectExperimentHelper.Instance.GetNiEcuImage(groupVariableDescription);
      if (niEcuImage != null)
      {
        _Device platform = platformMgt.GetPlatform(platformName);
        if (platform != null)
        {
          platform.ECUImageFilePath = niEcuImage.StoragePath + "\\" + niEcuImage.Name;
        }
      }
      platformMgt.DeviceCoordinator.InsertDeviceInfo(platformName, subVariableDescription);
      SendGlobalNotification(Convert.ToInt32(GSMExternEventKindConstants.GSMFireExtern_NewSubVariableDescription), platformName,
                            subVariableDescription, niNavigatorItem);
    }

    /// <summary>
    /// Sends the global notification state change variable description.
    /// </summary>
    /// <param name="gsmMode">The GSM mode.</param>
    /// <param name="vdVariableDescription">The vd variable description.</param>
    public void SendGlobalNotificationStateChangeVariableDescription(GSMActivateSWRevKind gsmMode, IVDVariableDescription vdVariableDescription)
    {
      if (vdVariableDescription != null)
      {
        // Parameter order is mode, then description. The third parameter is always null.
        SendGlobalNotification(Convert.ToInt32(GSMExternEventKindConstants.GSMFireExtern_StateChange), gsmMode, vdVariableDescription, null);
      }
      else
      {
        SendGlobalNotification(Convert.ToInt32(GSMExternEventKindConstants.GSMFireExtern_StateChange), gsmMode, null, null);
      }
    }
    #endregion

    #region accesor methods
    /// <summary>
    /// Gets a value indicating whether GlobalStateManager is in "Online" state.
    /// </summary>
    public bool IsOnline
    {
      get
      {
        int stateValue = 0;
        globalStateManagerInterface.GetGlobalState(Convert.ToInt32(GSMConstants.GSM_ONLINESTATE), out stateValue);
        // Any nonzero state value counts as online.
        return Convert.ToBoolean(stateValue);
      }
    }
    /// <summary>
    /// Forces the offline mode.
    /// </summary>
    /// <returns></returns>
    public bool ForceOfflineMode()
    {
      bool isOffline = true;
      int successState = 0;
      // Requests state 0 for the online state. Only GSM_R_ABORT counts as failure; any other
      // success value is reported as offline.
      globalStateManagerInterface.SetGlobalStateEx(Convert.ToInt32(GSMConstants.GSM_ONLINESTATE), 0, null, null, null, out successState);
      if (Convert.ToInt32(GSMActivateSWRevSuccess.GSM_R_ABORT) == successState)
      {
        isOffline = false;
      }

      return isOffline;
  }
    #endregion
  }
}
