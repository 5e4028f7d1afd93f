using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using WLMConverterWizard;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WLMConverterWizard.Tests
{
    /// <summary>Starts MainWindow as Main does, on the one UI thread of the test run, and closes every message box it
    /// shows. One thread for all windows: Mono's WindowsFormsSynchronizationContext posts to the first UI thread only
    /// (a BackgroundWorker started on a later one would stay busy).</summary>
    public sealed class Harness : IDisposable
    {
        public MainWindow Window;
        public readonly List<string> Messages = new List<string>();
        /// <summary>The answer given to every message box (a question's Yes or No).</summary>
        public DialogResult Answer = DialogResult.No;
        readonly ManualResetEvent closed = new ManualResetEvent(false);
        /// <summary>
        /// Each Harness queues the whole life of one window here. The one UI thread runs them in
        /// turn, so a new window starts only after the previous Application.Run has returned.
        /// </summary>
        static readonly BlockingCollection<Action> windows = new BlockingCollection<Action>();

        static Harness()
        {
            // A background thread, so the test process can exit while the thread waits on the
            // queue. WinForms needs the STA apartment.
            var ui = new Thread(() =>
            {
                // Unhandled exceptions from window code are written out, and the message loop
                // carries on.
                Application.ThreadException += (s, e) => Console.WriteLine("UI thread: " + e.Exception);
                foreach (Action run in windows.GetConsumingEnumerable()) run();
            }) { IsBackground = true };
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
        }

        public Harness()
        {
            // The fonts of the windows of earlier tests are freed here, while no window draws: libgdiplus crashed now
            // and then when the finalizer thread freed them while a window drew its text.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            var ready = new ManualResetEvent(false);
            windows.Add(() =>
            {
                // The window is placed off screen.
                Window = new MainWindow { StartPosition = FormStartPosition.Manual, Location = new Point(-3000, -3000) };
                // Every 100 ms, on the UI thread, the timer looks for new message boxes. The seen
                // set records each box only once while it stays open.
                var timer = new System.Windows.Forms.Timer { Interval = 100 };
                var seen = new HashSet<Form>();
                timer.Tick += (s, e) =>
                {
                    // MessageBoxForm and msgbox_text are looked up by name in Mono's own classes.
                    // If those names differ, no box gets closed and Convert fails after its 180
                    // seconds.
                    foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm" && f.Visible && seen.Add(f)).ToList())
                    {
                        var text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                        lock (Messages) Messages.Add((string)text.GetValue(form));
                        // The box may belong to a conversion thread, so DialogResult is set on
                        // that box's own thread. Setting it closes the box.
                        form.BeginInvoke(new Action(() => form.DialogResult = Answer));
                        // While a box of a conversion thread closes, this thread draws nothing: Mono's libgdiplus corrupts
                        // its heap now and then when two threads draw at once.
                        if (form.InvokeRequired) WaitUntil(() => form.IsDisposed || !form.Visible, 5);
                    }
                };
                timer.Start();
                // The window's paths use "\" separators without a trailing one. The fields are set
                // before Application.Run, so they are in place before the window shows.
                string folder = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/').Replace('/', '\\');
                Set("dataDirectory", folder);
                Set("LogFolder", folder);
                Window.Shown += (s, e) => ready.Set();
                // closed is signalled once the loop ends, even after a fault; Dispose waits for
                // it.
                try { Application.Run(Window); }
                finally { timer.Dispose(); closed.Set(); }
            });
            // Waits up to 60 seconds, which includes the time a previous window takes to close.
            Assert.True(ready.WaitOne(60000), "the window did not show");
        }

        /// <summary>
        /// Invoke runs the code on the window's thread and blocks until it is done.
        /// </summary>
        public T Ui<T>(Func<T> f) => (T)Window.Invoke(f);
        public void Ui(Action a) => Window.Invoke(a);

        static MemberInfo Member(string name) =>
            typeof(MainWindow).GetMember(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).First();

        /// <summary>
        /// Member returns the first member of that name, public or not, and throws if there is
        /// none. A field is read directly; anything else is taken to be a property.
        /// </summary>
        public object Get(string name) => Ui(() => Member(name) is FieldInfo f ? f.GetValue(Window) : ((PropertyInfo)Member(name)).GetValue(Window));
        public T Control<T>(string name) => (T)Get(name);
        /// <summary>
        /// Only fields can be set this way.
        /// </summary>
        public void Set(string name, object value) => ((FieldInfo)Member(name)).SetValue(Window, value);
        /// <summary>
        /// Takes the first method whose name and number of parameters match. Overloads with the
        /// same number of parameters cannot be told apart.
        /// </summary>
        public object Call(string name, params object[] args) => Ui(() => typeof(MainWindow).GetMethods(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance)
            .First(m => m.Name == name && m.GetParameters().Length == args.Length).Invoke(Window, args));

        public bool WaitFor(Func<bool> condition, int seconds = 60) => WaitUntil(condition, seconds);

        public static bool WaitUntil(Func<bool> condition, int seconds = 60)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < end) { if (condition()) return true; Thread.Sleep(100); }
            // One last check after the deadline, so a condition met at the very end still counts.
            return condition();
        }

        /// <summary>The texts of the boxes shown so far, read under the lock that the timer adds them under.</summary>
        public string ShownTexts() { lock (Messages) return string.Join(" | ", Messages); }

        public bool WaitForMessage(Func<string, bool> match, int seconds = 120) => WaitFor(() => { lock (Messages) return Messages.Any(match); }, seconds);

        public void Press(string button) => Ui(() => Control<Button>(button).PerformClick());

        /// <summary>Step 1 to step 3: Next, then Scan.</summary>
        public TreeView ScanStore(string store, bool typed = false)
        {
            Press("nextButton");
            return Scan(store, typed);
        }

        /// <summary>Step 2 to step 3: picks the store as BrowseSourceFolder does (or types its path, with "/", into the
        /// Path box), presses Next and waits for the scan.</summary>
        public TreeView Scan(string store, bool typed = false)
        {
            Ui(() => { Control<TextBox>("sourcePathBox").Text = typed ? store : TestStore.Windows(store); if (!typed) Set("strSourceDirectory", TestStore.Windows(store)); });
            Press("nextButton");
            // The scan is over once the stop button is hidden.
            Assert.True(WaitFor(() => Ui(() => !Control<Button>("stopScanButton").Visible)), "the scan did not end");
            return Control<TreeView>("folderTree");
        }

        /// <summary>Steps 1 to 4 with every folder of the store ticked; picks the provider and the destination,
        /// presses Convert and waits for the job's closing message.</summary>
        public void Convert(string store, int provider, string destination, Action before = null, bool typed = false)
        {
            TreeView tree = ScanStore(store, typed);
            Ui(() => tree.Nodes[0].Checked = true);
            Press("nextButton");
            Ui(() => Control<ComboBox>("providerCombo").SelectedIndex = provider);
            if (destination != null) Ui(() => Control<TextBox>("folderTextBox").Text = TestStore.Windows(destination));
            before?.Invoke();
            // The count is taken before Convert, so only a box shown after the press can end the
            // wait.
            int shown = Messages.Count;
            Press("convertButton");
            // The job counts as ended when a new box has appeared and the button no longer shows
            // StringTable text 1147. Either alone is not enough.
            Assert.True(WaitFor(() => Messages.Count > shown && Ui(() => Control<Button>("convertButton").Text != GoogleServices.StringTable.Get(1147)), 180), "the job did not end: " + ShownTexts());
        }

        public static IEnumerable<TreeNode> All(TreeNodeCollection nodes) =>
            nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(All(n.Nodes)));

        public TreeNode Node(string text) => Ui(() => All(Control<TreeView>("folderTree").Nodes).FirstOrDefault(n => n.Text == text));

        public void Dispose()
        {
            // Dispose runs on the test thread, so closing is posted to the UI thread. If the
            // window is already gone, the error is ignored.
            try { Window.BeginInvoke(new Action(Window.Dispose)); } catch { }
            // Waits for Application.Run to return, so the next Harness does not queue its window
            // behind one that is still running.
            closed.WaitOne(20000);
        }
    }
}
