// Stand-in for the host program (ControlDesk): its global state manager. It implements the
// interfaces that src declares (_GlobalStateManager2, IGlobalStateCCPoint), keeps the states,
// answers SetGlobalStateEx, takes advise sinks, and records and logs each notification.
using System;
using System.Collections.Generic;
using torneTec.GlobalStateManagerInternalLib5;

namespace torneTec.ControlDeskHost
{
    public class GlobalStateManager : _GlobalStateManager2, IGlobalStateCCPoint
    {
        private readonly Dictionary<int, int> states = new Dictionary<int, int>();
        private readonly Dictionary<int, IGlobalStateDataSinkEx> sinks = new Dictionary<int, IGlobalStateDataSinkEx>();
        private int nextCookie = 1;

        /// <summary>Each notification sent: its id and parameters.</summary>
        public List<object[]> Notifications { get; } = new List<object[]>();

        /// <summary>The answer to a state change request: success, or abort as the host's state says.</summary>
        public bool AbortStateChanges { get; set; }

        public IEnumerable<IGlobalStateDataSinkEx> Sinks
        {
            get { return sinks.Values; }
        }

        public void GetGlobalState(int StateID, out int StateValue)
        {
            states.TryGetValue(StateID, out StateValue);
        }

        public void SendGlobalNotification(int NotifyID, object Param1, object Param2, object Param3)
        {
            Notifications.Add(new[] { NotifyID, Param1, Param2, Param3 });
            Console.WriteLine("[GlobalStateManager] notification {0}: {1}, {2}, {3}", NotifyID, Param1, Param2, Param3);
        }

        public void SetGlobalStateEx(int StateID, int NewState, object Param1, object Param2, object Param3, out int SuccessState)
        {
            if (AbortStateChanges)
            {
                SuccessState = (int)GSMActivateSWRevSuccess.GSM_R_ABORT;
                return;
            }
            SetState(StateID, NewState);
            SuccessState = (int)GSMActivateSWRevSuccess.GSM_R_OK;
        }

        /// <summary>Sets a state, as the host does, and tells the advised sinks.</summary>
        public void SetState(int stateId, int newState)
        {
            int oldState;
            states.TryGetValue(stateId, out oldState);
            states[stateId] = newState;
            foreach (IGlobalStateDataSinkEx sink in sinks.Values)
            {
                int success;
                sink.OnStateChange(stateId, newState, oldState, null, null, null, out success);
            }
        }

        public void AdviseForState(ref Guid riid, object DataSink, int StateID, int Priority, out int Cookie)
        {
            Cookie = nextCookie++;
            sinks.Add(Cookie, (IGlobalStateDataSinkEx)DataSink);
        }

        public void UnadviseState(int Cookie)
        {
            sinks.Remove(Cookie);
        }
    }
}
