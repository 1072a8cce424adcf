using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.UI;
using DataObjects.NET;

namespace Alrato.Tests.Shell
{
    /// <summary>
    /// Runs the program (BootStrapper.Run with the program's assembly) on a database path in a thread of
    /// its own, as Program.Main does. A timer on that thread hands each window that opens to the test's
    /// step (dialogs, wizards, message boxes, the shell) until the step ends the run or the time is up.
    /// </summary>
    public sealed class ProgramRun
    {
        readonly string[] arguments;

        public ProgramRun(params string[] arguments)
        {
            this.arguments = arguments;
        }

        public BootStrapper BootStrapper { get; private set; }

        /// <summary>The errors the program's error handling got (Application.ThreadException).</summary>
        public List<Exception> Errors { get; } = new List<Exception>();

        /// <summary>Captions of the message boxes the run showed (each closed as if by its close box).</summary>
        public List<string> MessageBoxes { get; } = new List<string>();

        /// <summary>
        /// Runs the program; step gets each window that is open at a timer tick (while no step runs).
        /// Gives false when the program did not end within the time.
        /// </summary>
        public bool Run(Action<Form> step, TimeSpan timeout)
        {
            Exception failure = null;
            bool timedOut = false;
            var thread = new Thread(delegate()
            {
                try
                {
                    // The thread's own message loop gets what is posted to it (the boot strapper's
                    // background start), not the test runner's context, which a new thread inherits.
                    PostToThisThread();
                    SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                    ResetDataContext();
                    Application.ThreadException += (sender, e) => Errors.Add(e.Exception);
                    BootStrapper = new BootStrapper(arguments, new[] { typeof(ShellForm).Assembly });
                    bool stepRunning = false;
                    DateTime end = DateTime.Now + timeout;
                    var timer = new System.Windows.Forms.Timer { Interval = 200 };
                    timer.Tick += delegate
                    {
                        if (DateTime.Now > end)
                        {
                            timedOut = true;
                            timer.Stop();
                            Stop();
                            return;
                        }
                        var forms = new List<Form>();
                        foreach (Form form in Application.OpenForms)
                            if (form.Visible && !form.IsDisposed)
                                forms.Add(form);
                        foreach (Form form in forms)
                        {
                            if (!(form is IFormView))
                            {
                                MessageBoxes.Add(form.Text);
                                form.Close();
                            }
                            else if (!stepRunning)
                            {
                                // Posted, so that a window the step opens runs its loop outside this tick;
                                // meanwhile message boxes are closed, but no other step runs.
                                Form target = form;
                                form.BeginInvoke((MethodInvoker) delegate
                                {
                                    if (stepRunning || !target.Visible)
                                        return;
                                    stepRunning = true;
                                    try
                                    {
                                        step(target);
                                    }
                                    catch (Exception e)
                                    {
                                        failure = failure ?? e;
                                        Stop();
                                    }
                                    finally
                                    {
                                        stepRunning = false;
                                    }
                                });
                            }
                        }
                    };
                    timer.Start();
                    try
                    {
                        BootStrapper.Run();
                    }
                    finally
                    {
                        Unhook();
                    }
                    timer.Stop();
                }
                catch (Exception e)
                {
                    failure = failure ?? e;
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            bool ended = thread.Join(timeout + TimeSpan.FromSeconds(30));
            if (failure != null)
                throw new Exception("The run failed: " + failure.Message, failure);
            return ended && !timedOut;
        }

        /// <summary>
        /// Mono's WindowsFormsSynchronizationContext posts everything to one control of the process,
        /// made on the process's first window thread (an earlier test's, which no longer runs its
        /// message loop): that control is made anew on this run's thread, as in the program, whose
        /// one window thread is its first.
        /// </summary>
        static void PostToThisThread()
        {
            var control = new Control();
            control.CreateControl();
            IntPtr handle = control.Handle;
            typeof(WindowsFormsSynchronizationContext).GetField("invoke_control", BindingFlags.Static | BindingFlags.NonPublic)
                .SetValue(null, control);
        }

        /// <summary>
        /// Run hooks the boot strapper's error handling to the process's events; the run's windows
        /// are gone afterwards, so later tests' errors must not reach it.
        /// </summary>
        void Unhook()
        {
            Application.ThreadException -= (ThreadExceptionEventHandler) Delegate.CreateDelegate(
                typeof(ThreadExceptionEventHandler), BootStrapper, "Application_ThreadException");
            AppDomain.CurrentDomain.UnhandledException -= (UnhandledExceptionEventHandler) Delegate.CreateDelegate(
                typeof(UnhandledExceptionEventHandler), BootStrapper, "CurrentDomain_UnhandledException");
        }

        /// <summary>Ends the run without asking: closes every window.</summary>
        void Stop()
        {
            if (BootStrapper.Shell != null)
                BootStrapper.Shell.Controller.AskForExit = false;
            Application.Exit();
        }

        /// <summary>
        /// DataContext keeps the database of the process's first run; each run opens its own.
        /// </summary>
        static void ResetDataContext()
        {
            typeof(DataContext).GetProperty("DataConnection").SetValue(null, null, null);
            typeof(DataContext).GetField("session", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        }

        /// <summary>The number of company profiles in the run's database.</summary>
        public static int CompanyProfileCount()
        {
            int count = 0;
            Session session = DataContext.GetNewSession();
            session.ExecTransactionally(delegate { count = session.CreateQuery("Select CompanyProfile").Execute().Count; });
            session.Dispose();
            return count;
        }

        /// <summary>A new database path in a new temp folder (the file does not exist).</summary>
        public static string NewDatabasePath()
        {
            string folder = Path.Combine(Path.GetTempPath(), "alrato-shell-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, "New.ffen");
        }
    }
}
