/*
 * Imports a COM interface that extends _GlobalStateManager with three calls. One reads a global
 * state by its ID, one sends a notification with up to three optional variant parameters, and one
 * sets a state with three parameters and reports a success value.
 */
namespace torneTec.GlobalStateManagerInternalLib5
{
    using System;
    using System.Runtime.InteropServices;

    [ComImport]
    [Guid("4342ED1C-3FB8-47B5-B5AA-31C391E0992E")]
    public interface _GlobalStateManager2 : _GlobalStateManager
    {
        /// <summary>
        /// The DispId values fix the dispatch numbers that late-bound callers use, so they must
        /// stay as they are.
        /// </summary>
        [DispId(2)]
        void GetGlobalState([In] int StateID, out int StateValue);
        /// <summary>
        /// The Struct marshalling passes each parameter as a VARIANT, and Optional lets callers
        /// leave any of the three out.
        /// </summary>
        [DispId(4)]
        void SendGlobalNotification([In] int NotifyID, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Param1,
                                    [In, Optional, MarshalAs(UnmanagedType.Struct)] object Param2, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Param3);
        /// <summary>
        /// Here all three parameters are required, and the result comes back through SuccessState.
        /// </summary>
        [DispId(5)]
        void SetGlobalStateEx([In] int StateID, [In] int NewState, [In, MarshalAs(UnmanagedType.Struct)] object Param1,
                              [In, MarshalAs(UnmanagedType.Struct)] object Param2, [In, MarshalAs(UnmanagedType.Struct)] object Param3,
                              out int SuccessState);
    }
}
