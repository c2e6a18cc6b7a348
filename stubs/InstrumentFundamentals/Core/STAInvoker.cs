// Stand-in of the host framework: marshals automation calls to the UI thread that created the object.
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows.Forms;

namespace torneTec.Common.Automation
{
    [Serializable]
    public class STAInvoker
    {
        public delegate T STACallWrapper<T>();
        public delegate TResult STACallWrapper<TResult, TArg>(TArg arg);
        public delegate void STACallWrapperVoid();
        public delegate void STACallWrapperVoid<T>(T arg);

        [NonSerialized]
        private SynchronizationContext m_Context;
        [NonSerialized]
        private Thread m_Thread;

        public STAInvoker()
        {
            CaptureContext();
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            CaptureContext();
        }

        // Only a Windows Forms context owns a UI thread; without one every call runs inline.
        private void CaptureContext()
        {
            if (SynchronizationContext.Current is WindowsFormsSynchronizationContext)
            {
                m_Context = SynchronizationContext.Current;
                m_Thread = Thread.CurrentThread;
            }
        }

        public bool InvokeRequired
        {
            get { return m_Context != null && m_Thread != Thread.CurrentThread && m_Thread.IsAlive; }
        }

        public T Call<T>(STACallWrapper<T> call)
        {
            T result = default(T);
            Send(() => result = call());
            return result;
        }

        public TResult Call<TResult, TArg>(STACallWrapper<TResult, TArg> call, TArg arg)
        {
            TResult result = default(TResult);
            Send(() => result = call(arg));
            return result;
        }

        public void Call(STACallWrapperVoid call)
        {
            Send(() => call());
        }

        public void Call<T>(STACallWrapperVoid<T> call, T arg)
        {
            Send(() => call(arg));
        }

        // Runs the action on the owning thread and rethrows its exception on the calling thread.
        private void Send(Action action)
        {
            if (!InvokeRequired)
            {
                action();
                return;
            }
            Exception error = null;
            m_Context.Send(state =>
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    error = ex;
                }
            }, null);
            if (error != null)
            {
                ExceptionDispatchInfo.Capture(error).Throw();
            }
        }
    }
}
