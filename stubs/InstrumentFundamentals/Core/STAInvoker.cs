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

        // One hidden control per UI thread: Control.Invoke runs a call on the thread that created the control
        // (Mono's WindowsFormsSynchronizationContext sends to the first thread that used Windows Forms).
        [ThreadStatic]
        private static Control s_ThreadControl;

        [NonSerialized]
        private Control m_Control;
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
                if (s_ThreadControl == null)
                {
                    s_ThreadControl = new Control();
                    s_ThreadControl.CreateControl();
                }
                m_Control = s_ThreadControl;
                m_Thread = Thread.CurrentThread;
            }
        }

        public bool InvokeRequired
        {
            get { return m_Control != null && m_Thread != Thread.CurrentThread && m_Thread.IsAlive; }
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
            m_Control.Invoke(new MethodInvoker(() =>
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    error = ex;
                }
            }));
            if (error != null)
            {
                ExceptionDispatchInfo.Capture(error).Throw();
            }
        }
    }
}
