// Stand-in for the phone itself, the part that hosts the app: it starts the app from its
// manifest, delivers the user's taps, clicks and back key, raises the lifetime events, pumps the
// dispatcher and timers, runs the background agent when its launch is due, and keeps the Start
// screen between starts. Used by examples/Phone and the tests.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml.Linq;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Scheduler;
using Microsoft.Phone.Shell;

namespace WindowsPhone
{
    public static class Phone
    {
        private static string StartScreenFile, SchedulerFile;

        public static PhoneApplicationFrame Frame { get; internal set; }
        public static PhoneApplicationPage Page { get { return Frame?.Content as PhoneApplicationPage; } }
        public static bool Closed { get; private set; }

        /// <summary>
        /// The phone's switch for this app's background agents.
        /// </summary>
        public static bool BackgroundAgentsEnabled
        {
            get { return ScheduledActionService.AgentsEnabled; }
            set { ScheduledActionService.AgentsEnabled = value; }
        }

        private static XElement Manifest
        {
            get { return XDocument.Load(Path.Combine(AppContext.BaseDirectory, "WMAppManifest.xml")).Root.Element("App"); }
        }

        private static XElement Agent
        {
            get { return Manifest.Element("Tasks").Element("ExtendedTask").Element("BackgroundServiceAgent"); }
        }

        /// <summary>
        /// Wipes the phone: an empty store in this folder, an empty Start screen, nothing scheduled.
        /// </summary>
        public static void Clear(string StoreFolder)
        {
            if (Directory.Exists(StoreFolder))
                Directory.Delete(StoreFolder, true);
            Open(StoreFolder);
        }

        /// <summary>
        /// Turns the phone on with the store in this folder, as a new process: no app running,
        /// the Start screen's tiles and the scheduled agents as they were left.
        /// </summary>
        public static void Open(string StoreFolder)
        {
            ResetStatics();
            Application.Current = null;
            Frame = null;
            Closed = false;
            IsolatedStorageFile.Root = Path.Combine(StoreFolder, "IsolatedStore");
            Directory.CreateDirectory(IsolatedStorageFile.Root);
            IsolatedStorageSettings.Forget();
            Deployment.Current.Dispatcher.Clear();
            DispatcherTimer.Running.Clear();
            ScheduledActionService.TestLaunches.Clear();
            ScheduledActionService.AgentsEnabled = true;
            StartScreenFile = Path.Combine(StoreFolder, "StartScreen.xml");
            SchedulerFile = Path.Combine(StoreFolder, "Scheduler.txt");
            ScheduledActionService.Actions = File.Exists(SchedulerFile)
                ? File.ReadAllLines(SchedulerFile).Select(Name => (ScheduledAction)new PeriodicTask(Name)).ToList()
                : new List<ScheduledAction>();
            if (!File.Exists(StartScreenFile))
                ShellTile.Tiles = new List<ShellTile> { new ShellTile(new Uri("/", UriKind.Relative), new StandardTileData { Title = (string)Manifest.Attribute("Title") }) };
            else
                using (var Stream = File.OpenRead(StartScreenFile))
                    ShellTile.Tiles = (List<ShellTile>)new DataContractSerializer(typeof(List<ShellTile>)).ReadObject(Stream);
        }

        /// <summary>
        /// A new process has none of the last one's static state: the statics of every loaded
        /// assembly built against the phone (the app, its agent, its libraries) go back to their
        /// initial values.
        /// </summary>
        private static void ResetStatics()
        {
            var Sdk = typeof(Phone).Assembly.GetName().Name;
            var Assemblies = AppDomain.CurrentDomain.GetAssemblies().Where(A => A.GetReferencedAssemblies().Any(R => R.Name == Sdk));
            foreach (var Type in Assemblies.SelectMany(A => A.GetTypes()).Where(T => !T.IsGenericTypeDefinition && !T.Name.Contains('<')))
            {
                foreach (var Field in Type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Where(F => !F.IsLiteral && !F.IsInitOnly))
                    Field.SetValue(null, Field.FieldType.IsValueType ? Activator.CreateInstance(Field.FieldType) : null);
                if (Type.TypeInitializer != null)
                    unsafe
                    {
                        ((delegate*<void>)Type.TypeInitializer.MethodHandle.GetFunctionPointer())();
                    }
            }
        }

        /// <summary>
        /// Starts the app as the phone does: the App object, Launching, then the manifest's first page.
        /// </summary>
        public static void Start(Type AppType)
        {
            Activator.CreateInstance(AppType);
            foreach (var Service in Services)
                Service.RaiseLaunching();
            var Task = Manifest.Element("Tasks").Element("DefaultTask");
            Frame.Navigate(new Uri("/" + (string)Task.Attribute("NavigationPage"), UriKind.Relative));
            Pump();
        }

        private static IEnumerable<PhoneApplicationService> Services
        {
            get { return Application.Current.ApplicationLifetimeObjects.OfType<PhoneApplicationService>().ToList(); }
        }

        /// <summary>
        /// Sends the app to the background (Deactivated).
        /// </summary>
        public static void Deactivate()
        {
            foreach (var Service in Services)
                Service.RaiseDeactivated();
        }

        /// <summary>
        /// Brings the app back to the foreground (Activated).
        /// </summary>
        public static void Activate()
        {
            foreach (var Service in Services)
                Service.RaiseActivated();
            Pump();
        }

        /// <summary>
        /// Closes the app (Closing) and keeps the tiles and scheduled agents for the next start.
        /// </summary>
        public static void Close()
        {
            if (!Closed)
                foreach (var Service in Services)
                    Service.RaiseClosing();
            Closed = true;
            using (var Stream = File.Create(StartScreenFile))
                new DataContractSerializer(typeof(List<ShellTile>)).WriteObject(Stream, ShellTile.Tiles);
            File.WriteAllLines(SchedulerFile, ScheduledActionService.Actions.Select(A => A.Name));
        }

        /// <summary>
        /// An exception that the app let through: UnhandledException, and unless a handler set
        /// Handled the app is ended, without Closing.
        /// </summary>
        public static bool Unhandled(Exception Error)
        {
            var Args = new ApplicationUnhandledExceptionEventArgs(Error);
            Application.Current.RaiseUnhandledException(Args);
            Closed |= !Args.Handled;
            return Args.Handled;
        }

        /// <summary>
        /// A tap on the element, bubbling up through its parents.
        /// </summary>
        public static void Tap(UIElement Element)
        {
            var Args = new GestureEventArgs();
            for (var Current = Element; Current != null; Current = (Current as FrameworkElement)?.Parent)
                Current.RaiseTap(Args);
            Pump();
        }

        public static void Click(ApplicationBarMenuItem Item)
        {
            Item.RaiseClick();
            Pump();
        }

        /// <summary>
        /// The back key: the previous page, or on the first page the app closes.
        /// </summary>
        public static void Back()
        {
            if (Frame.CanGoBack)
                Frame.GoBack();
            else
                Close();
            Pump();
        }

        /// <summary>
        /// Runs what the dispatcher has queued and the timers that are due.
        /// </summary>
        public static void Pump()
        {
            Deployment.Current.Dispatcher.Pump();
            DispatcherTimer.TickDue();
            Deployment.Current.Dispatcher.Pump();
        }

        /// <summary>
        /// Lets time pass: timers tick and a due test launch of the agent runs.
        /// </summary>
        public static void Wait(TimeSpan Time)
        {
            var End = DateTime.Now + Time;
            do
            {
                foreach (var Launch in ScheduledActionService.TestLaunches.Where(L => L.Value <= DateTime.Now).ToList())
                {
                    ScheduledActionService.TestLaunches.Remove(Launch.Key);
                    RunAgent();
                }
                Pump();
                Thread.Sleep(TimeSpan.FromMilliseconds(Math.Max(0, Math.Min(100, (End - DateTime.Now).TotalMilliseconds))));
            }
            while (DateTime.Now < End);
        }

        /// <summary>
        /// Runs the manifest's background agent as the scheduler does, when its task is scheduled.
        /// </summary>
        public static bool RunAgent()
        {
            var Task = ScheduledActionService.Find((string)Agent.Attribute("Name")) as ScheduledTask;
            if (Task == null)
                return false;
            var AgentType = Assembly.Load((string)Agent.Attribute("Source")).GetType((string)Agent.Attribute("Type"), true);
            Deployment.Current.Dispatcher.Pump();
            var Run = (ScheduledTaskAgent)Activator.CreateInstance(AgentType);
            Run.Invoke(Task);
            Deployment.Current.Dispatcher.Pump(() => Run.Completed);
            Deployment.Current.Dispatcher.Clear();
            Pump();
            return true;
        }
    }
}
