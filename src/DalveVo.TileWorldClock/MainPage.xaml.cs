/*
 * Shows the app's clocks, bound to App.ViewModel, and keeps their images current: while the page
 * is shown, a one-second DispatcherTimer raises ClockImage change notifications once per new
 * minute. On load with no clocks, it seeds a "Local Time" clock whose zone is the database entry
 * matching the device's local zone name. The add button builds a similar clock and opens
 * ClockDetails for it. Selecting a list item also opens ClockDetails, passing the clock's ID as
 * selectedItem.
 */
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows.Threading;
using DalveVo.TileWorldClock.ViewModels;
using DalveVo.TileWorldClockHelper;
using DalveVo.TimeZoneHelper;

namespace DalveVo.TileWorldClock
{
    public partial class MainPage : PhoneApplicationPage
    {
        /// <summary>
        /// Created anew in each OnNavigatedTo and stopped in OnNavigatedFrom.
        /// </summary>
        private DispatcherTimer _Timer;
        /// <summary>
        /// Minute count of the last refresh; starting at 0 makes the first tick refresh every
        /// clock.
        /// </summary>
        private Int64 _LastMinute = 0;

        public MainPage()
        {
            InitializeComponent();
            this.DataContext = App.ViewModel;

            this.Loaded += this.MainPage_Loaded;

            // LoadData runs only once, because MainPage_Loaded repeats the same guard and
            // whichever runs first loads the data.
            if (App.ViewModel.IsDataLoaded == false)
                App.ViewModel.LoadData();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            _Timer = new DispatcherTimer();
            _Timer.Tick += (s, args) =>
            {
                // n counts whole minutes since year 1.
                Int64 n = DateTime.Now.Ticks / TimeSpan.TicksPerMinute;
                // Example: ticks at 10:00:59 and 10:01:00 give counts one apart, so the second
                // tick refreshes; the other ticks within a minute do nothing.
                if (n > _LastMinute)
                {
                    _LastMinute = n;
                    foreach (var c in (this.DataContext as ClocksViewModel).Clocks)
                        c.NotifyPropertyChanged("ClockImage");
                }
            };
            _Timer.Interval = new TimeSpan(0, 0, 1);
            _Timer.Start();
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            if (_Timer != null)
                _Timer.Stop();
            base.OnNavigatedFrom(e);
        }

        private void MainListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Setting SelectedIndex back to -1 below re-enters this handler, and this check stops
            // that call from navigating.
            if (MainListBox.SelectedIndex == -1)
                return;

            var selectedItem = MainListBox.SelectedItem as ClockViewModel;
            NavigationService.Navigate(new Uri("/ClockDetails.xaml?selectedItem=" + selectedItem.ID, UriKind.Relative));
            // Clearing the selection lets the same clock be tapped again after returning.
            MainListBox.SelectedIndex = -1;
        }

        private void MainPage_Loaded(object sender, RoutedEventArgs e)
        {
            if (App.ViewModel.IsDataLoaded == false)
                App.ViewModel.LoadData();

            if (App.ViewModel.Clocks.Count == 0)
            {
                String s = TimeZoneInfo.Local.DisplayName;
                // Drops the "(UTC+hh:mm) " prefix of the local display name so it can be compared
                // with the trimmed database names below.
                s = s.Substring(12, s.Length - 12);
                TimeZoneClass tp = null;

                foreach (var i in tzDatabase.TimeZones)
                {
                    String s2 = i.FriendlyName;
                    s2 = s2.Substring(12, s2.Length - 12);
                    // There is no break, so if several names match, the last matching entry is
                    // used.
                    if (s == s2)
                        tp = i;
                }

                // Fallback zone used when the local name matches no database entry.
                if (tp == null)
                    tp = new TimeZoneClass("(UTC+08:00) Beijing, Chongqing, Hong Kong, Urumqi");

                ClockClass c = new ClockClass(ClockType.AnalogRound1, 
                    ClockBackgroundType.Enabled, false,
                    "Local Time", tp.FriendlyName, null);
                ClockViewModel cv = new ClockViewModel(c);
                App.ViewModel.Clocks.Add(cv);
            }
        }

        private void ButtonAdd_Click(object sender, EventArgs e)
        {
            String s = TimeZoneInfo.Local.DisplayName;
            // Same local-zone lookup as in MainPage_Loaded.
            s = s.Substring(12, s.Length - 12);
            TimeZoneClass tp = null;

            foreach (var i in tzDatabase.TimeZones)
            {
                String s2 = i.FriendlyName;
                s2 = s2.Substring(12, s2.Length - 12);
                if (s == s2)
                    tp = i;
            }

            if (tp == null)
                tp = new TimeZoneClass("(UTC+08:00) Beijing, Chongqing, Hong Kong, Urumqi");

            ClockClass c = new ClockClass(ClockType.NewClock,
                ClockBackgroundType.Enabled, false,
                " ", tp.FriendlyName, null);
            ClockViewModel cv = new ClockViewModel(c);
            App.ViewModel.Clocks.Add(cv);

            // Opens the details page for the clock just added, identified by its ID.
            NavigationService.Navigate(new Uri("/ClockDetails.xaml?selectedItem=" + c.ID, UriKind.Relative));
        }

        private void ButtonSettings_Click(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/Settings.xaml", UriKind.Relative));
        }

        private void MenuAbout_Click(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/Settings.xaml", UriKind.Relative));
        }
    }
}
