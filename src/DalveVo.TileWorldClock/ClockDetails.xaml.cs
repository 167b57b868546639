/*
 * Shows one clock's style, name and time zone, plus two Enabled/Disabled pickers, all bound to the
 * ClockViewModel found by the Guid in the selectedItem query string. Tapping a row opens that
 * field's edit page with the same Guid. The app bar pins, refreshes or deletes the clock, and its
 * first two buttons are switched on or off by whether a start tile for this clock already exists.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows.Input;
using Microsoft.Phone.Controls;
using System.Device.Location;
using DalveVo.TileWorldClock.ViewModels;
using DalveVo.TimeZoneHelper;
using DalveVo.TileWorldClockHelper;
using Microsoft.Phone.Shell;


namespace DalveVo.TileWorldClock
{
    public partial class ClockDetails : PhoneApplicationPage
    {

        /// <summary>
        /// Initializes a new instance of the ClockDetails class.
        /// </summary>
        public ClockDetails()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            String SelectedItem = "";
            if (this.NavigationContext.QueryString.TryGetValue("selectedItem", out SelectedItem))
            {
                // new Guid throws FormatException when the query value is malformed.
                Guid ID = new Guid(SelectedItem);
                var Clock = this.DataContext as ClockViewModel;
                // The existing DataContext is kept when it already holds this clock, so returning
                // from an edit page reuses the same object instead of rebinding.
                if (Clock == null || Clock.ID != ID)
                {
                    Clock = App.ViewModel.FindbyGUID(ID);
                    this.DataContext = Clock;
                }
                var Tile = Helper.FindTileClockByID(Clock.ID);
                // Buttons[0] is pin and Buttons[1] is refresh, by their order in the page's
                // ApplicationBar. A pinned clock can be refreshed but not pinned again, an
                // unpinned one the reverse, and delete stays enabled in both cases.
                if (Tile != null)
                {
                    (ApplicationBar.Buttons[0] as ApplicationBarIconButton).IsEnabled = false;
                    (ApplicationBar.Buttons[1] as ApplicationBarIconButton).IsEnabled = true;
                }
                else
                {
                    (ApplicationBar.Buttons[0] as ApplicationBarIconButton).IsEnabled = true;
                    (ApplicationBar.Buttons[1] as ApplicationBarIconButton).IsEnabled = false;
                }
            }
        }

        private void ListPicker_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            ListPicker LP = sender as ListPicker;
            if (LP != null)
            {
                // The picker is opened only while it is collapsed, so one tap expands it; taps on
                // an already expanded or full-mode picker are left to the control.
                if (LP.ListPickerMode == ListPickerMode.Normal)
                {
                    LP.Open();
                }
            }
        }

        private void spClockStyle_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            var Clock = this.DataContext as ClockViewModel;
            if (Clock != null)
            {
                // The target page turns selectedItem back into a Guid, so the Guid's string form
                // is what goes into the URI.
                this.NavigationService.Navigate(new Uri("/EditClockStyle.xaml?selectedItem=" + Clock.ID, UriKind.Relative));
            }
        }

        private void spClockName_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            var Clock = this.DataContext as ClockViewModel;
            if (Clock != null)
            {
                this.NavigationService.Navigate(new Uri("/EditClockName.xaml?selectedItem=" + Clock.ID, UriKind.Relative));
            }
        }

        private void spTimeZone_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            var Clock = this.DataContext as ClockViewModel;
            if (Clock != null)
            {
                this.NavigationService.Navigate(new Uri("/EditTimeZone.xaml?selectedItem=" + Clock.ID, UriKind.Relative));
            }
        }

        private void ButtonDelete_Click(object sender, EventArgs e)
        {
            var Clock = this.DataContext as ClockViewModel;
            if (Clock != null)
            {
                // The clock is removed before SaveData so the saved list no longer contains it;
                // removing it from the ObservableCollection also updates any list bound to it.
                App.ViewModel.Clocks.Remove(Clock);
                var ClockTile = Helper.FindTileClockByID(Clock.ID);
                if (ClockTile != null)
                {
                    ClockTile.Delete();
                }
                App.ViewModel.SaveData();
                // Goes back, since the clock this page showed no longer exists.
                this.NavigationService.GoBack();
            }
        }

        private void ButtonPin_Click(object sender, EventArgs e)
        {
            var Clock = this.DataContext as ClockViewModel;
            if (Clock != null)
            {
                // Passes the wrapped ClockClass, not the view model, to the tile helper.
                Helper.CreateTile(Clock.Clock);
            }
        }

        private void ButtonRefresh_Click(object sender, EventArgs e)
        {
            var Clock = this.DataContext as ClockViewModel;
            if (Clock != null)
            {
                Helper.UpdateTile(Clock.Clock,false);
            }
        }

    }
}
