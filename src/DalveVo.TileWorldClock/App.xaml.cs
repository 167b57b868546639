/*
 * Starts the app. The constructor calls Helper.LoadSettings, hooks the unhandled-exception handler
 * and builds the root TransitionFrame, which becomes the visual root only after its first
 * navigation. The clock list lives in one lazily created static ClocksViewModel that every page
 * reaches through App.ViewModel; on reactivation it is filled from storage at most once, guarded
 * by IsDataLoaded. The launch, deactivation and closing handlers are empty.
 */
using System.Diagnostics;
using System.Resources;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using DalveVo.TileWorldClock.ViewModels;
using DalveVo.TimeZoneHelper;
using System.Collections.Generic;
using DalveVo.TileWorldClockHelper;

namespace DalveVo.TileWorldClock
{
    public partial class App : Application
    {
        /// <summary>
        /// The one clock list shared by all pages; it stays null until the first read of ViewModel.
        /// </summary>
        private static ClocksViewModel viewModel = null;
        public static ClocksViewModel ViewModel
        {
            get
            {
                // Delay creation of the view model until necessary
                if (viewModel == null)
                    viewModel = new ClocksViewModel();

                return viewModel;
            }
        }
                
        /// <summary>
        /// Created empty on first read and shared statically, so TimeZoneList never returns null.
        /// </summary>
        private static List<TimeZoneClass> _TimezoneList;
        public static List<TimeZoneClass> TimeZoneList
        {
            get
            {
                if (_TimezoneList == null)
                    _TimezoneList = new List<TimeZoneClass>();
                return _TimezoneList;
            }
        }

        /// <summary>
        /// The frame that hosts every page; it is set once, in InitializePhoneApplication.
        /// </summary>
        public PhoneApplicationFrame RootFrame { get; private set; }
        /// <summary>
        /// Set once the frame is built, so a second call to InitializePhoneApplication returns
        /// early.
        /// </summary>
        private bool phoneApplicationInitialized = false;

        public App()
        {
            // Called first, before the frame or any page exists.
            Helper.LoadSettings();
            UnhandledException += Application_UnhandledException;

            // The frame-rate counter is shown only while a debugger is attached.
            if (Debugger.IsAttached)
            {
                Application.Current.Host.Settings.EnableFrameRateCounter = true;
            }

            InitializeComponent();

            InitializePhoneApplication();
        }

        // Code to execute when the application is launching (eg, from Start)
        // This code will not execute when the application is reactivated
        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
        }

        // Code to execute when the application is activated (brought to foreground)
        // This code will not execute when the application is first launched
        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
            // LoadData appends to Clocks without clearing it, so this flag keeps a reactivation
            // from adding every clock a second time.
            if (!App.ViewModel.IsDataLoaded)
            {
                App.ViewModel.LoadData();
            }
        }

        // Code to execute when the application is deactivated (sent to background)
        // This code will not execute when the application is closing
        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
        }

        // Code to execute when the application is closing (eg, user hit Back)
        // This code will not execute when the application is deactivated
        private void Application_Closing(object sender, ClosingEventArgs e)
        {
        }

        // Code to execute if a navigation fails
        private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            if (Debugger.IsAttached)
            {
                // A navigation has failed; break into the debugger
                Debugger.Break();
            }
        }

        // Code to execute on Unhandled Exceptions
        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            // With no debugger attached the handler does nothing and leaves e.Handled unset.
            if (Debugger.IsAttached)
            {
                // An unhandled exception has occurred; break into the debugger
                Debugger.Break();
            }
        }

        #region Phone application initialization

        // Do not add any additional code to this method
        private void InitializePhoneApplication()
        {
            if (phoneApplicationInitialized)
                return;

            // Create the frame but don't set it as RootVisual yet; this allows the splash
            // screen to remain active until the application is ready to render.
            RootFrame = new TransitionFrame();
            // CompleteInitializePhoneApplication runs only on the first Navigated event, because
            // it unsubscribes itself.
            RootFrame.Navigated += CompleteInitializePhoneApplication;
            RootFrame.NavigationFailed += RootFrame_NavigationFailed;

            // Ensure we don't initialize again
            phoneApplicationInitialized = true;
        }

        // Do not add any additional code to this method
        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            // Set the root visual to allow the application to render
            if (RootVisual != RootFrame)
                RootVisual = RootFrame;

            // Remove this handler since it is no longer needed
            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }

        #endregion
    }
}
