/*
 * Helpers of the tests: meter stand-ins on free ports of this machine, the Bluetooth stand-in's
 * device file, the program's settings, and a UI thread that pumps messages and answers dialogs.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using BrilaTro.LSDataLink.Properties;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BrilaTro.Tests
{
    /// <summary>
    /// A meter stand-in process with its own readings file.
    /// </summary>
    internal sealed class Meter : IDisposable
    {
        private readonly Process process;

        public Meter(string address, string name, string identity, string readings, params string[] flags)
        {
            Address = address;
            Name = name;
            Port = Host.FreePort();
            ReadingsFile = Path.Combine(Host.TempFolder(), "readings.txt");
            File.WriteAllText(ReadingsFile, readings);
            string exe = Path.Combine(Host.Root, "stubs", "MeterStandIn", "bin", "Debug", "net48", "MeterStandIn.exe");
            // The executable and readings paths are quoted because they can contain spaces. The
            // flags are appended as separate, unquoted arguments.
            process = Process.Start(new ProcessStartInfo("mono", string.Join(" ", new[] { "\"" + exe + "\"", Port.ToString(), identity, "\"" + ReadingsFile + "\"" }.Concat(flags)))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            process.StandardOutput.ReadLine();
        }

        public string Address { get; private set; }
        public string Name { get; private set; }
        public int Port { get; private set; }
        public string ReadingsFile { get; private set; }

        public string DeviceLine
        {
            get { return Address + ";" + Name + ";127.0.0.1;" + Port; }
        }

        public void Dispose()
        {
            // WaitForExit makes sure the process is gone before the next test picks its ports.
            process.Kill();
            process.WaitForExit();
        }
    }

    internal static class Host
    {
        /// <summary>
        /// Walks up from the test assembly's folder to the first folder that holds BrilaTro.slnx.
        /// If no folder holds it, the walk reaches the root, GetDirectoryName returns null and
        /// Path.Combine throws.
        /// </summary>
        public static string Root
        {
            get
            {
                string dir = AppDomain.CurrentDomain.BaseDirectory;
                while (!File.Exists(Path.Combine(dir, "BrilaTro.slnx")))
                    dir = Path.GetDirectoryName(dir);
                return dir;
            }
        }

        public static int FreePort()
        {
            // Port 0 lets the system choose an unused loopback port. The listener is stopped at
            // once so the caller can bind that port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public static string TempFolder()
        {
            // A new GUID in the "N" format, 32 hex digits without hyphens, keeps every call's
            // folder separate.
            string dir = Path.Combine(Path.GetTempPath(), "brilatro-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// Writes the device file of the Bluetooth stand-in; a null stack means no radio.
        /// </summary>
        public static void Radio(string stack, params string[] deviceLines)
        {
            // The file's first line names the stack as "stack;<name>", and the device lines follow
            // in order.
            string file = null;
            if (stack != null)
            {
                file = Path.Combine(TempFolder(), "devices.txt");
                File.WriteAllLines(file, new[] { "stack;" + stack }.Concat(deviceLines));
            }
            // With a null stack the file stays null. Setting an environment variable to null
            // removes it, which the program takes to mean there is no radio.
            Environment.SetEnvironmentVariable("BRILATRO_BT_DEVICES", file);
        }

        /// <summary>
        /// Saves a device list, the recent address and an export folder, as the program keeps them.
        /// </summary>
        public static void Saved(string exportFolder, string recentAddress, params string[] entries)
        {
            // The entries replace the whole saved list. Save persists them, so both a FormMain
            // created afterwards and Settings.Default.Reload read them back.
            StringCollection list = new StringCollection();
            list.AddRange(entries);
            Settings.Default.BTDeviceList = list;
            Settings.Default.RecentBTDeviceAddress = recentAddress;
            Settings.Default.ExportFolder = exportFolder;
            Settings.Default.Save();
        }

        /// <summary>
        /// The queue of work for the single UI thread: Gui adds to it, and the thread runs the
        /// items in order.
        /// </summary>
        private static readonly BlockingCollection<Action> uiWork = new BlockingCollection<Action>();

        /// <summary>
        /// Forms and common dialogs need a single-threaded apartment, so the thread is STA. It
        /// installs the Windows Forms synchronization context before any work runs, which binds
        /// everything the bodies create to this one thread. As a background thread it does not keep
        /// the test process alive.
        /// </summary>
        static Host()
        {
            Thread uiThread = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                foreach (Action work in uiWork.GetConsumingEnumerable())
                    work();
            }) { IsBackground = true };
            uiThread.SetApartmentState(ApartmentState.STA);
            uiThread.Start();
        }

        /// <summary>
        /// Runs the body on the one UI thread of the tests, as Program.Main gives the forms one;
        /// Mono's WindowsFormsSynchronizationContext posts to the thread that first used it.
        /// </summary>
        public static void Gui(Action body)
        {
            Exception error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                uiWork.Add(() =>
                {
                    try
                    {
                        body();
                    }
                    catch (Exception e)
                    {
                        // The exception is stored rather than thrown, so the UI thread goes on
                        // consuming later work.
                        error = e;
                    }
                    done.Set();
                });
                // Blocks the caller until the body has run, so Gui calls run one after another. A
                // body that itself calls Gui waits forever, because the only consumer is busy
                // running it.
                done.Wait();
            }
            // ExceptionDispatchInfo rethrows the exception on the test thread with the body's own
            // stack trace.
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
        }

        /// <summary>
        /// Must be called on the UI thread. There, DoEvents handles pending messages and timer
        /// ticks between checks made every 20 ms. When the time runs out it returns the condition's
        /// last value instead of throwing, so the caller decides whether to assert it.
        /// </summary>
        public static bool Pump(Func<bool> condition, int seconds = 20)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition() && watch.Elapsed.TotalSeconds < seconds)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return condition();
        }

        /// <summary>
        /// Searches the runtime type, public and non-public members alike, field first and property
        /// second. A name that is neither makes GetProperty return null, and the call then throws
        /// NullReferenceException.
        /// </summary>
        public static T Get<T>(object target, string member)
        {
            Type type = target.GetType();
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            FieldInfo field = type.GetField(member, flags);
            if (field != null)
                return (T)field.GetValue(target);
            return (T)type.GetProperty(member, flags).GetValue(target);
        }

        /// <summary>
        /// GetMethod with a name alone throws AmbiguousMatchException for an overloaded method, so
        /// only methods without overloads can be called this way.
        /// </summary>
        public static object Call(object target, string method, params object[] args)
        {
            return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(target, args);
        }
    }

    /// <summary>
    /// Answers every message box with the given result and records its caption; hands each other
    /// new form to the action registered for its type. Ticks on the UI thread, also inside modal
    /// loops.
    /// </summary>
    internal sealed class Dialogs : IDisposable
    {
        /// <summary>
        /// A Windows Forms timer ticks through the message loop of the thread that created it. It
        /// therefore keeps ticking inside the modal loop of ShowDialog or of a message box.
        /// </summary>
        private readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
        /// <summary>
        /// The constructor adds the forms already open, so a test's main forms are never answered
        /// or handed to an action.
        /// </summary>
        private readonly HashSet<Form> seen = new HashSet<Form>();
        /// <summary>
        /// Keyed by the type's short Name, so a second On with the same name replaces the earlier
        /// action.
        /// </summary>
        private readonly Dictionary<string, Action<Form>> actions = new Dictionary<string, Action<Form>>();

        public Dialogs(DialogResult answer)
        {
            Answer = answer;
            Captions = new List<string>();
            foreach (Form form in Application.OpenForms)
                seen.Add(form);
            timer.Tick += (sender, e) => Tick();
            timer.Start();
        }

        public DialogResult Answer { get; set; }
        public List<string> Captions { get; private set; }

        public Dialogs On<T>(Action<T> action) where T : Form
        {
            return On(typeof(T).Name, form => action((T)form));
        }

        /// <summary>
        /// For a form whose type is not public, such as the one a common dialog shows.
        /// </summary>
        public Dialogs On(string typeName, Action<Form> action)
        {
            actions[typeName] = action;
            return this;
        }

        private void Tick()
        {
            // Iterates over a copy, because closing a box or running an action changes
            // Application.OpenForms.
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
            {
                // An invisible form is not added to seen, so a later tick tries it again once it
                // is shown. A visible form is handled once.
                if (!form.Visible || !seen.Add(form))
                    continue;
                if (form.GetType().Name.Contains("MessageBox"))
                {
                    lock (Captions) Captions.Add(form.Text);
                    // Copied now, so changing Answer later does not affect a box that is already
                    // queued.
                    DialogResult answer = Answer;
                    // BeginInvoke sets the result after the tick has returned, inside the box's
                    // own modal loop. Setting DialogResult closes a modal form.
                    form.BeginInvoke(new MethodInvoker(() => form.DialogResult = answer));
                }
                else if (actions.ContainsKey(form.GetType().Name))
                {
                    // A per-iteration copy for the lambda. The action is looked up again by type
                    // name when it runs.
                    Form target = form;
                    form.BeginInvoke(new MethodInvoker(() => actions[target.GetType().Name](target)));
                }
            }
        }

        public void Dispose()
        {
            timer.Dispose();
        }
    }
}
