// Stand-in for the Windows Phone SDK: pages, the navigation frame with its back stack, the
// application bar, the toolkit's ListPicker and the application service's lifetime events.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Navigation;
using System.Xml.Linq;

namespace System.Windows.Navigation
{
    public class NavigationEventArgs : EventArgs
    {
        public NavigationEventArgs(object Content, Uri Uri) { this.Content = Content; this.Uri = Uri; }
        public object Content { get; private set; }
        public Uri Uri { get; private set; }
    }

    public class NavigationFailedEventArgs : EventArgs
    {
        public NavigationFailedEventArgs(Uri Uri, Exception Exception) { this.Uri = Uri; this.Exception = Exception; }
        public Uri Uri { get; private set; }
        public Exception Exception { get; private set; }
    }

    public class NavigationContext
    {
        public NavigationContext(IDictionary<string, string> QueryString) { this.QueryString = QueryString; }
        public IDictionary<string, string> QueryString { get; private set; }
    }

    public class NavigationService
    {
        private readonly Microsoft.Phone.Controls.PhoneApplicationFrame Frame;

        internal NavigationService(Microsoft.Phone.Controls.PhoneApplicationFrame Frame) { this.Frame = Frame; }
        public bool Navigate(Uri Source) { return Frame.Navigate(Source); }
        public void GoBack() { Frame.GoBack(); }
    }
}

namespace System.Windows.Controls
{
    public class Page : UserControl
    {
        internal Uri Uri;
        public NavigationService NavigationService { get; internal set; }
        public NavigationContext NavigationContext { get; internal set; }
        protected internal virtual void OnNavigatedTo(NavigationEventArgs e) { }
        protected internal virtual void OnNavigatedFrom(NavigationEventArgs e) { }
    }
}

namespace Microsoft.Phone.Controls
{
    using Microsoft.Phone.Shell;

    public class PhoneApplicationPage : Page
    {
        public ApplicationBar ApplicationBar { get; set; }
    }

    public class PhoneApplicationFrame : ContentControl
    {
        internal readonly List<PhoneApplicationPage> BackStack = new List<PhoneApplicationPage>();
        public event EventHandler<NavigationEventArgs> Navigated;
        public event EventHandler<NavigationFailedEventArgs> NavigationFailed;

        public PhoneApplicationFrame()
        {
            WindowsPhone.Phone.Frame = this;
        }

        public bool CanGoBack { get { return BackStack.Count > 0; } }

        /// <summary>
        /// Opens the page whose XAML file the URI names, with its query string.
        /// </summary>
        public bool Navigate(Uri Source)
        {
            var Parts = Source.OriginalString.Split('?');
            var Assembly = Application.Current.GetType().Assembly;
            var Xaml = Application.ReadXaml(Assembly, Parts[0].TrimStart('/'));
            var PageType = Xaml == null ? null : Assembly.GetType((string)Xaml.Attribute(XNamespace.Get("http://schemas.microsoft.com/winfx/2006/xaml") + "Class"));
            if (PageType == null)
            {
                NavigationFailed?.Invoke(this, new NavigationFailedEventArgs(Source, new InvalidOperationException("No XAML was found at the location '" + Parts[0] + "'.")));
                return false;
            }
            var Query = Parts.Length < 2 ? new string[0] : Parts[1].Split('&');
            var Page = (PhoneApplicationPage)Activator.CreateInstance(PageType);
            Page.Uri = Source;
            Page.NavigationService = new NavigationService(this);
            Page.NavigationContext = new NavigationContext(Query.Select(P => P.Split('=')).ToDictionary(P => Uri.UnescapeDataString(P[0]), P => Uri.UnescapeDataString(P.Length > 1 ? P[1] : "")));
            var Current = Content as PhoneApplicationPage;
            if (Current != null)
            {
                Current.OnNavigatedFrom(new NavigationEventArgs(Page, Source));
                BackStack.Add(Current);
            }
            Show(Page);
            return true;
        }

        public void GoBack()
        {
            var Current = (PhoneApplicationPage)Content;
            var Previous = BackStack.Last();
            BackStack.Remove(Previous);
            Current.OnNavigatedFrom(new NavigationEventArgs(Previous, Previous.Uri));
            Current.Detach();
            Show(Previous);
        }

        private void Show(PhoneApplicationPage Page)
        {
            Content = Page;
            var Args = new NavigationEventArgs(Page, Page.Uri);
            Page.OnNavigatedTo(Args);
            Page.RaiseLoaded();
            Navigated?.Invoke(this, Args);
        }
    }

    public class TransitionFrame : PhoneApplicationFrame
    {
    }

    public enum ListPickerMode
    {
        Normal,
        Expanded,
        Full
    }

    /// <summary>
    /// The toolkit's picker: opened by Open, closed again when an item is picked.
    /// </summary>
    public class ListPicker : Selector
    {
        public ListPicker()
        {
            SelectionChanged += (Sender, Args) => ListPickerMode = ListPickerMode.Normal;
        }

        public object Header { get; set; }
        public ListPickerMode ListPickerMode { get; private set; }

        /// <summary>
        /// Counts Items only, so a picker filled through ItemsSource counts 0 here and always opens
        /// Expanded. In Silverlight, Items also holds the ItemsSource items, so the toolkit's
        /// picker with more than five of them opens Full.
        /// </summary>
        public bool Open()
        {
            ListPickerMode = Items.Count > 5 ? ListPickerMode.Full : ListPickerMode.Expanded;
            return true;
        }
    }
}

namespace Microsoft.Phone.Shell
{
    public class ApplicationBar
    {
        public ApplicationBar()
        {
            // Buttons takes any number and any kind of object here. The phone's application bar
            // takes at most four icon buttons.
            Buttons = new List<object>();
            MenuItems = new List<object>();
            IsVisible = true;
            IsMenuEnabled = true;
        }

        public IList Buttons { get; private set; }
        public IList MenuItems { get; private set; }
        public bool IsVisible { get; set; }
        public bool IsMenuEnabled { get; set; }
    }

    public class ApplicationBarMenuItem
    {
        public string Text { get; set; }
        public bool IsEnabled { get; set; } = true;
        public event EventHandler Click;

        internal void RaiseClick()
        {
            if (IsEnabled)
                Click?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Derives from ApplicationBarMenuItem here, so a button also passes as a menu item. In the SDK
    /// the two are separate classes that share the IApplicationBarMenuItem interface.
    /// </summary>
    public class ApplicationBarIconButton : ApplicationBarMenuItem
    {
        public Uri IconUri { get; set; }
    }

    public class LaunchingEventArgs : EventArgs { }
    public class ActivatedEventArgs : EventArgs { }
    public class DeactivatedEventArgs : EventArgs { }
    public class ClosingEventArgs : EventArgs { }

    public class PhoneApplicationService
    {
        public event EventHandler<LaunchingEventArgs> Launching;
        public event EventHandler<ActivatedEventArgs> Activated;
        public event EventHandler<DeactivatedEventArgs> Deactivated;
        public event EventHandler<ClosingEventArgs> Closing;

        internal void RaiseLaunching() { Launching?.Invoke(this, new LaunchingEventArgs()); }
        internal void RaiseActivated() { Activated?.Invoke(this, new ActivatedEventArgs()); }
        internal void RaiseDeactivated() { Deactivated?.Invoke(this, new DeactivatedEventArgs()); }
        internal void RaiseClosing() { Closing?.Invoke(this, new ClosingEventArgs()); }
    }
}
