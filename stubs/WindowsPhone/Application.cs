// Stand-in for the Windows Phone runtime (Silverlight): the application object, its theme
// resources, the deployment's dispatcher and the message box. It draws nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml.Linq;

namespace System.Windows
{
    public class Application
    {
        public static Application Current { get; internal set; }
        public ResourceDictionary Resources { get; private set; }
        public UIElement RootVisual { get; set; }
        public SilverlightHost Host { get; private set; }
        public IList ApplicationLifetimeObjects { get; private set; }
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        public Application()
        {
            Current = this;
            Host = new SilverlightHost();
            ApplicationLifetimeObjects = new List<object>();
            Resources = new ResourceDictionary
            {
                { "TransparentBrush", new SolidColorBrush(Colors.Transparent) },
                { "PhoneForegroundBrush", new SolidColorBrush(Colors.White) },
                { "PhoneSubtleBrush", new SolidColorBrush(new Color(0xFF, 0x99, 0x99, 0x99)) },
                { "PhoneFontFamilyNormal", new FontFamily("Segoe WP") },
                { "PhoneFontFamilyLight", new FontFamily("Segoe WP Light") },
                { "PhoneFontSizeNormal", 20.0 },
                { "PhoneFontSizeLarge", 32.0 },
                { "PhoneFontSizeExtraLarge", 42.667 },
                { "PhoneFontSizeExtraExtraLarge", 72.0 },
            };
        }

        internal void RaiseUnhandledException(ApplicationUnhandledExceptionEventArgs Args)
        {
            UnhandledException?.Invoke(this, Args);
        }

        /// <summary>
        /// Loads the XAML embedded at "/Assembly;component/Path" into the given object.
        /// </summary>
        public static void LoadComponent(object Component, Uri ResourceLocator)
        {
            var Parts = ResourceLocator.OriginalString.TrimStart('/').Split(new[] { ";component/" }, StringSplitOptions.None);
            var Assembly = AppDomain.CurrentDomain.GetAssemblies().First(A => A.GetName().Name == Parts[0]);
            new XamlLoader(Component, new object[0]).Load(ReadXaml(Assembly, Parts[1]), Component);
        }

        internal static XElement ReadXaml(Assembly Assembly, string Path)
        {
            using (var Stream = Assembly.GetManifestResourceStream(Path))
                return Stream == null ? null : XDocument.Load(Stream).Root;
        }
    }

    public class SilverlightHost
    {
        public Settings Settings { get; } = new Settings();
    }

    public class Settings
    {
        public bool EnableFrameRateCounter { get; set; }
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception ExceptionObject) { this.ExceptionObject = ExceptionObject; }
        public Exception ExceptionObject { get; private set; }
        public bool Handled { get; set; }
    }

    public class ResourceDictionary : Dictionary<object, object>
    {
    }

    public class Deployment
    {
        public static Deployment Current { get; } = new Deployment();
        public Dispatcher Dispatcher { get; } = new Dispatcher();
    }

    public enum MessageBoxResult
    {
        None,
        OK,
        Cancel
    }

    public static class MessageBox
    {
        /// <summary>
        /// Writes the text to standard output and returns OK at once, where the platform's
        /// MessageBox shows a dialog and waits for the user.
        /// </summary>
        public static MessageBoxResult Show(string MessageBoxText)
        {
            Console.WriteLine("[message] " + MessageBoxText);
            return MessageBoxResult.OK;
        }
    }

    public enum Visibility
    {
        Visible,
        Collapsed
    }

    public class RoutedEventArgs : EventArgs
    {
    }

    public struct Point
    {
        public Point(double X, double Y) { this.X = X; this.Y = Y; }
        public double X { get; set; }
        public double Y { get; set; }
    }

    /// <summary>
    /// Keeps its XAML and makes a new element tree from it for each item.
    /// </summary>
    public class DataTemplate
    {
        internal XElement Content;
        internal XamlLoader Loader;

        public FrameworkElement LoadContent()
        {
            return (FrameworkElement)Loader.Copy().Load(Content);
        }
    }
}

namespace System.Windows.Threading
{
    public class Dispatcher
    {
        private readonly Queue<Action> Queue = new Queue<Action>();

        /// <summary>
        /// Actions only wait in the queue here until the internal Pump runs them on the calling
        /// thread, unlike the platform's dispatcher, which runs them on the UI thread by itself.
        /// </summary>
        public void BeginInvoke(Action Action)
        {
            lock (Queue)
                Queue.Enqueue(Action);
        }

        internal void Pump(Func<bool> Until = null)
        {
            while (Until == null || !Until())
            {
                Action Next;
                lock (Queue)
                {
                    if (Queue.Count == 0)
                        return;
                    Next = Queue.Dequeue();
                }
                Next();
            }
        }

        internal void Clear()
        {
            lock (Queue)
                Queue.Clear();
        }
    }

    public class DispatcherTimer
    {
        internal static readonly List<DispatcherTimer> Running = new List<DispatcherTimer>();
        internal DateTime Due;
        public TimeSpan Interval { get; set; }
        public bool IsEnabled { get { return Running.Contains(this); } }
        public event EventHandler Tick;

        /// <summary>
        /// Ticks fire only when TickDue is called, whereas the platform's timer raises Tick by
        /// itself on the dispatcher.
        /// </summary>
        public void Start()
        {
            Due = DateTime.Now + Interval;
            if (!IsEnabled)
                Running.Add(this);
        }

        public void Stop()
        {
            Running.Remove(this);
        }

        internal static void TickDue()
        {
            foreach (var Timer in Running.Where(T => T.Due <= DateTime.Now).ToList())
            {
                Timer.Due = DateTime.Now + Timer.Interval;
                Timer.Tick?.Invoke(Timer, EventArgs.Empty);
            }
        }
    }
}
