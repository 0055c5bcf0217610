// Stand-in for the host framework: marshals automation calls onto the UI (STA) thread that created
// the invoker. Calls made on that thread run directly.
using System;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace torneTec.Common.Automation
{
    [Serializable]
    public class STAInvoker
    {
        public delegate R STACallWrapper<R>();

        public delegate R STACallWrapper<R, T>(T argument);

        public delegate void STACallWrapperVoid();

        public delegate void STACallWrapperVoid<T>(T argument);

        [ThreadStatic]
        private static int callDepth;

        [NonSerialized]
        private readonly Thread ownerThread;

        [NonSerialized]
        private readonly SynchronizationContext ownerContext;

        public STAInvoker()
        {
            this.ownerThread = Thread.CurrentThread;
            this.ownerContext = SynchronizationContext.Current;
        }

        /// <summary>
        /// True when the caller is on another thread than the UI thread that created the invoker
        /// (and is not already inside a call made through it).
        /// </summary>
        public bool InvokeRequired
        {
            get
            {
                return this.ownerThread != null && this.ownerThread != Thread.CurrentThread && callDepth == 0;
            }
        }

        public R Call<R>(STACallWrapper<R> call)
        {
            R result = default(R);
            this.Run(() => result = call());
            return result;
        }

        public R Call<R, T>(STACallWrapper<R, T> call, T argument)
        {
            R result = default(R);
            this.Run(() => result = call(argument));
            return result;
        }

        public void Call(STACallWrapperVoid call)
        {
            this.Run(() => call());
        }

        public void Call<T>(STACallWrapperVoid<T> call, T argument)
        {
            this.Run(() => call(argument));
        }

        private void Run(Action action)
        {
            if (this.InvokeRequired && this.ownerContext != null)
            {
                Exception error = null;
                this.ownerContext.Send(state => error = RunDirectly(action), null);
                if (error != null)
                {
                    ExceptionDispatchInfo.Capture(error).Throw();
                }
            }
            else
            {
                Exception error = RunDirectly(action);
                if (error != null)
                {
                    ExceptionDispatchInfo.Capture(error).Throw();
                }
            }
        }

        private static Exception RunDirectly(Action action)
        {
            callDepth++;
            try
            {
                action();
                return null;
            }
            catch (Exception ex)
            {
                return ex;
            }
            finally
            {
                callDepth--;
            }
        }
    }
}
