using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace STARTMU.Tests
{
    /// <summary>
    /// Runs test code on an STA thread with a WinForms message loop, and answers modal dialogs:
    /// every dialog's text is recorded, then the handler (or, by default, Close) deals with it.
    /// </summary>
    internal sealed class UiHarness
    {
        /// <summary>
        /// Texts of answered dialogs, in the order they were answered.
        /// </summary>
        public readonly List<string> DialogTexts = new List<string>();
        /// <summary>
        /// Return true when the dialog was handled. False, or no handler, means it gets closed.
        /// </summary>
        public Func<Form, bool> OnDialog;
        /// <summary>
        /// The timer ticks every 50 ms while a dialog stays open. This set makes each dialog get
        /// answered only once.
        /// </summary>
        private readonly HashSet<Form> seen = new HashSet<Form>();

        // Mono's WinForms serves one GUI thread well: every test's UI code runs on this one.
        private static readonly System.Collections.Concurrent.BlockingCollection<Action> Work = new System.Collections.Concurrent.BlockingCollection<Action>();
        /// <summary>
        /// Started once per process. As a background thread it does not keep the test process
        /// alive.
        /// </summary>
        private static readonly Thread UiThread = StartUiThread();

        private static Thread StartUiThread()
        {
            var thread = new Thread(() =>
            {
                // Awaits in the test body resume on this thread, through this context.
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                // Work runs one item at a time, so UI tests never overlap.
                foreach (Action action in Work.GetConsumingEnumerable()) action();
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return thread;
        }

        public static void Run(Func<UiHarness, Task> body)
        {
            Exception failure = null;
            var finished = new ManualResetEventSlim();
            Work.Add(() =>
            {
                var harness = new UiHarness();
                // A WinForms timer ticks on this thread, also inside a modal loop. That is how
                // dialogs get answered while ShowDialog blocks.
                var timer = new System.Windows.Forms.Timer { Interval = 50 };
                timer.Tick += (s, e) => harness.Answer();
                timer.Start();
                try
                {
                    Task task = body(harness);
                    Pump(() => task.IsCompleted, TimeSpan.FromSeconds(60));
                    // Rethrows the task's own exception, not an AggregateException.
                    task.GetAwaiter().GetResult();
                }
                catch (Exception ex)
                {
                    failure = ex;
                }
                finally
                {
                    timer.Stop();
                    // Closed first, as a user would close them, so their FormClosed handlers stop their timers.
                    foreach (Form f in Application.OpenForms.Cast<Form>().ToList()) { f.Close(); f.Dispose(); }
                    finished.Set();
                }
            });
            // The test thread waits here until the UI thread finishes the body.
            finished.Wait();
            // Rethrown on the test thread, with the UI failure as inner exception.
            if (failure != null) throw new Exception("UI test failed: " + failure.Message, failure);
        }

        public static void Pump(Func<bool> done, TimeSpan timeout)
        {
            DateTime end = DateTime.UtcNow + timeout;
            // The condition is checked before pumping, so one that is already true returns without
            // processing any messages.
            while (!done())
            {
                if (DateTime.UtcNow > end) throw new TimeoutException("UI wait timed out");
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        public static Task Until(Func<bool> done)
        {
            Pump(done, TimeSpan.FromSeconds(30));
            return Task.CompletedTask;
        }

        public string AllDialogText()
        {
            return string.Join("\n", DialogTexts);
        }

        private void Answer()
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
            {
                // Only visible modal forms that have not been answered yet.
                if (!form.Modal || !form.Visible || seen.Contains(form)) continue;
                seen.Add(form);
                DialogTexts.Add(TextOf(form));
                if (OnDialog == null || !OnDialog(form)) form.Close();
            }
        }

        /// <summary>
        /// The caption, every label and, for a message box, the message it draws itself.
        /// </summary>
        private static string TextOf(Form form)
        {
            var parts = new List<string> { form.Text };
            parts.AddRange(All(form).OfType<Label>().Select(l => l.Text));
            // Walks string fields of the types between the form's type and Form. This catches
            // message boxes that draw their text from a field. Form's own fields are left out.
            for (Type t = form.GetType(); t != null && t != typeof(Form); t = t.BaseType)
                parts.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                    .Where(f => f.FieldType == typeof(string))
                    .Select(f => (string)f.GetValue(form))
                    .Where(s => !string.IsNullOrEmpty(s)));
            return string.Join(" | ", parts);
        }

        /// <summary>
        /// Depth-first, each parent before its children. The root itself is not returned.
        /// </summary>
        public static IEnumerable<Control> All(Control root)
        {
            foreach (Control c in root.Controls)
            {
                yield return c;
                foreach (Control d in All(c)) yield return d;
            }
        }

        public static T Field<T>(object target, string name)
        {
            // Finds only non-public instance fields declared on the runtime type. A missing name
            // throws.
            return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
        }

        public static Task Call(object target, string name, params object[] args)
        {
            // The result is cast to Task, so only Task-returning non-public methods can be called.
            return (Task)target.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, args);
        }
    }
}
