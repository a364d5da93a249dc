/*
 * Declares COM interop types for a global state manager: enums with explicit values for notify
 * commands, software revision steps and item kinds, plus an imported connection-point interface
 * for state notifications.
 */
using System;
using System.Runtime.InteropServices;

namespace torneTec.GlobalStateManagerInternalLib5 {

  #region GSMGlobalNotifyCommand
  [Guid("0C9B3460-3665-49E4-BFBE-EE703024E8BC")]
  public enum GSMGlobalNotifyCommand : int
  {
    GSMREQUEST = 1,
    GSMCOMMAND = 2,
  }
  #endregion

  #region GSMActivateSWRevKind
  [Guid("40DC605E-2350-4B5A-B88B-99FD6A59A181")]
  public enum GSMActivateSWRevKind : int
  {
    GSMSWR_CREATE = 1,
    GSMSWR_ACTIVATE = 2,
    GSMSWR_REPLACE = 3,
    GSMSWR_CANCEL = 4,
    GSMSWR_ABORT = 5,
    GSMSWR_FINISHED = 6,
  }
  #endregion

  #region GSMItems
  [Guid("589C17CC-9E47-4B8F-A992-16E17DE13DB2")]
  public enum GSMItems : int
  {
    GSM_HEX_FILE = 16,
    GSM_DATA_SET = 17,
    GSM_VARIBALE_DESCRIPTION = 18,
    GSM_DEVICE = 19,
    GSM_EXPERIMENT = 20,
    GSM_PROJECT = 21,
    GSM_APPLICATION = 22,
  }
  #endregion

  #region GlobalStateNotificationSink
  /// <summary>
  /// AdviseForState registers DataSink for a state ID and priority and returns a cookie;
  /// UnadviseState takes that cookie to end the registration.
  /// </summary>
  [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
  Guid("463B7029-E1F3-46CD-9E2F-60B699049E5F")]
  public interface IGlobalStateCCPoint {
    void AdviseForState([In] ref System.Guid riid, [In, MarshalAs(UnmanagedType.IUnknown)] object DataSink, [In] int StateID, [In] int Priority, out int Cookie);
    void UnadviseState([In] int Cookie);
  }
  #endregion

}
