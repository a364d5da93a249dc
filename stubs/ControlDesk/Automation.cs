// Stand-in for the host program (ControlDesk): its automation support
// (torneTec.Common.Automation: STA invoker, automation flag, event-source information).
using System;
using System.Threading;

namespace torneTec.Common.Automation
{
    /// <summary>
    /// Runs automation calls on the thread that created the invoker.
    /// </summary>
    public class STAInvoker
    {
        public delegate R STACallWrapper<R>();
        public delegate R STACallWrapper<R, A>(A a);
        public delegate R STACallWrapper<R, A, B>(A a, B b);
        public delegate void STACallWrapperVoid();
        public delegate void STACallWrapperVoid<A>(A a);

        private readonly SynchronizationContext context = SynchronizationContext.Current;
        private readonly Thread thread = Thread.CurrentThread;

        /// <summary>
        /// True when the caller is not on the thread that created the invoker.
        /// </summary>
        public bool InvokeRequired
        {
            get { return Thread.CurrentThread != thread; }
        }

        private R Run<R>(Func<R> call)
        {
            if (!InvokeRequired || context == null)
            {
                return call();
            }
            R result = default(R);
            Exception error = null;
            context.Send(state =>
            {
                try { result = call(); }
                catch (Exception e) { error = e; }
            }, null);
            if (error != null)
            {
                throw error;
            }
            return result;
        }

        public R Call<R>(STACallWrapper<R> method)
        {
            return Run(() => method());
        }

        public R Call<R, A>(STACallWrapper<R, A> method, A a)
        {
            return Run(() => method(a));
        }

        public R Call<R, A, B>(STACallWrapper<R, A, B> method, A a, B b)
        {
            return Run(() => method(a, b));
        }

        public void Call(STACallWrapperVoid method)
        {
            Run(() => { method(); return 0; });
        }

        public void Call<A>(STACallWrapperVoid<A> method, A a)
        {
            Run(() => { method(a); return 0; });
        }
    }

    /// <summary>
    /// Marks the span of an automation call: IsAutomated is true while one is alive.
    /// </summary>
    public class AutomationFlag : IDisposable
    {
        [ThreadStatic]
        private static int depth;
        private static bool automated;
        private readonly bool counted;

        public AutomationFlag(bool isAutomated)
        {
            counted = isAutomated;
            if (counted)
            {
                depth++;
            }
        }

        public static bool IsAutomated
        {
            get { return automated || depth > 0; }
            set { automated = value; }
        }

        public void Dispose()
        {
            if (counted)
            {
                depth--;
            }
        }
    }
}

namespace torneTec.Common.Automation.Events
{
    public interface IEventSourceInformations
    {
    }

    public interface IEventSourceInformation
    {
        IEventSourceInformations Children { get; }
        IEventSourceInformation GetSourceInfoByID(int id);
        string Name { get; }
        IEventSourceInformation Parent { get; }
        int[] UniqueKey { get; }
    }
}

namespace torneTec.Common.Types.Automation.Events
{
    using torneTec.Common.Automation.Events;

    /// <summary>
    /// Lets the host place an event source below its parent.
    /// </summary>
    public interface IEventSourceParentInformation
    {
        void SetParent(IEventSourceInformation parent);
        void SetUniqueKey(int[] uniqueKey);
    }

    /// <summary>
    /// Names the CLR event interface of an automation class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class CLRAutomationEventInterfaceAttribute : Attribute
    {
        public CLRAutomationEventInterfaceAttribute(Type eventInterface)
        {
            EventInterface = eventInterface;
        }

        public Type EventInterface { get; private set; }
    }
}
