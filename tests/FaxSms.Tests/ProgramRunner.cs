using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace FaxSms.Tests
{
    /// <summary>
    /// Runs a program's Main on an STA thread in an application domain of its own (WinForms keeps its state per
    /// domain, and Application.Exit ends every loop of a domain) and reads its forms there. Delegates handed in
    /// must capture nothing, so that they can be passed to the program's domain.
    /// </summary>
    internal sealed class ProgramRunner : IDisposable
    {
        private readonly AppDomain m_domain;
        private readonly Remote m_remote;

        public ProgramRunner(string a_exe, params string[] a_args) : this(null, a_exe, a_args)
        {
        }

        /// <param name="a_before">Runs in the program's domain before its Main.</param>
        public ProgramRunner(Action a_before, string a_exe, params string[] a_args)
        {
            m_domain = AppDomain.CreateDomain(a_exe + Guid.NewGuid().ToString("N"), null, AppDomain.CurrentDomain.SetupInformation);
            m_remote = (Remote)m_domain.CreateInstanceAndUnwrap(typeof(Remote).Assembly.FullName, typeof(Remote).FullName);
            if (a_before != null)
                m_remote.Call(a_before);
            m_remote.Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, a_exe), a_args);
        }

        public string Error => m_remote.Error;

        public bool Exited(TimeSpan a_timeout) => m_remote.Exited((int)a_timeout.TotalMilliseconds);

        /// <summary>Runs the delegate in the program's domain.</summary>
        public T Call<T>(Func<T> a_call) => (T)m_remote.Call(a_call);

        /// <summary>Waits until the condition holds for what the delegate reads from the program's last open form (null while there is none).</summary>
        public T WaitFor<T>(Func<Form, T> a_read, Func<T, bool> a_until, int a_seconds = 30)
        {
            T value = default(T);
            DateTime end = DateTime.Now.AddSeconds(a_seconds);
            do
            {
                value = (T)m_remote.Read(a_read);
                if (a_until(value)) break;
                Thread.Sleep(200);
            }
            while (DateTime.Now < end);
            return value;
        }

        /// <summary>Ends the program's message loops (Mono cannot unload a domain that ran WinForms).</summary>
        public void Dispose()
        {
            m_remote.Exit();
        }

        public static string TempFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "FaxSms.Tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        public sealed class Remote : MarshalByRefObject
        {
            private Thread m_thread;
            private Exception m_error;

            public string Error => m_error?.ToString();

            public void Start(string a_exe, string[] a_args)
            {
                MethodInfo main = Assembly.LoadFrom(a_exe).EntryPoint;
                m_thread = new Thread(() =>
                {
                    try { main.Invoke(null, new object[] { a_args }); }
                    catch (Exception e) { m_error = e; }
                });
                m_thread.SetApartmentState(ApartmentState.STA);
                m_thread.IsBackground = true;
                m_thread.Start();
            }

            public bool Exited(int a_milliseconds) => m_thread.Join(a_milliseconds);

            public void Exit()
            {
                Form form = Application.OpenForms.Cast<Form>().LastOrDefault(f => !f.IsDisposed && f.IsHandleCreated);
                try { form?.Invoke(new Action(Application.Exit)); } catch (Exception) { }
                m_thread.Join(5000);
            }

            /// <summary>On a thread of its own, so that what the call puts into the logical call context stays in this domain.</summary>
            public object Call(Delegate a_call)
            {
                object result = null;
                string error = null;
                var thread = new Thread(() =>
                {
                    try { result = a_call.DynamicInvoke(); }
                    catch (Exception e) { error = e.ToString(); }
                });
                thread.Start();
                thread.Join();
                if (error != null)
                    throw new InvalidOperationException(error);
                return result;
            }

            /// <summary>Null while the program's thread changes its open forms under the lookup; the caller reads again.</summary>
            public object Read(Delegate a_read)
            {
                try
                {
                    Form form = Application.OpenForms.Cast<Form>().LastOrDefault(f => !f.IsDisposed && f.IsHandleCreated);
                    return form == null ? null : form.Invoke(a_read, form);
                }
                catch (Exception) { return null; }
            }

            public override object InitializeLifetimeService() => null;
        }
    }
}
