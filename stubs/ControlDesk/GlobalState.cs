// Stand-in for the host program (ControlDesk): the global state manager's interfaces and
// constants (torneTec.GlobalStateManagerInternalLib5), beside the two that src declares.
using System;
using System.Runtime.InteropServices;

namespace torneTec.GlobalStateManagerInternalLib5
{
    public enum GSMConstants
    {
        GSM_ONLINESTATE = 1,
        GSM_ACTIVEVR = 2,
    }

    public enum GSMExternEventKindConstants
    {
        GSMFireExtern_StateChange = 1,
        GSMFireExtern_NewVariableDescription = 2,
        GSMFireExtern_NewSubVariableDescription = 3,
    }

    public enum GSMActivateSWRevSuccess
    {
        GSM_R_OK = 0,
        GSM_R_ABORT = 1,
    }

    [Guid("3E1B6A40-2D1B-4C8E-8C44-7A2E1F0B5C11")]
    public interface _GlobalStateManager
    {
    }

    [Guid("3E1B6A40-2D1B-4C8E-8C44-7A2E1F0B5C12")]
    public interface IGlobalStateDataSinkEx
    {
        void OnPreStateChange(int stateID, int newValue, int oldValue, object param1, object param2, object param3, out int successState);
        void OnStateChange(int stateID, int newValue, int oldValue, object param1, object param2, object param3, out int successState);
        void OnPostStateChange(int stateID, int newValue, int oldValue, object param1, object param2, object param3, out int successState);
    }
}
