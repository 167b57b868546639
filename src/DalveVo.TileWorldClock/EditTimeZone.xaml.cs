/*
 * Lets the user pick a time zone for one clock. OnNavigatedTo finds the clock from the
 * selectedItem Guid and makes it the DataContext. It then fills the list from
 * tzDatabase.WindowsZones and selects and scrolls to the clock's current zone. A tap copies the
 * chosen zone onto that clock and navigates back.
 */
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;
using DalveVo.TileWorldClock.ViewModels;
using DalveVo.TimeZoneHelper;


namespace DalveVo.TileWorldClock
{
    public partial class EditTimeZone : PhoneApplicationPage
    {
        public EditTimeZone()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            String selectedItem = "";
            if (NavigationContext.QueryString.TryGetValue("selectedItem", out selectedItem))
            {
                Guid g = new Guid(selectedItem);
                var c = App.ViewModel.FindbyGUID(g);
                DataContext = c;

                MainListBox.ItemsSource = tzDatabase.WindowsZones;

                MainListBox.SelectedItem = c.TimeZone;
                // UpdateLayout runs first so the list has built its item containers before
                // ScrollIntoView looks for the selected zone.
                MainListBox.UpdateLayout();
                MainListBox.ScrollIntoView(MainListBox.SelectedItem);
            }
        }

        private void MainListBox_Tap(object sender, GestureEventArgs e)
        {
            WindowsZoneClass s = MainListBox.SelectedItem as WindowsZoneClass;
            ClockViewModel c = DataContext as ClockViewModel;
            if (s == null || c == null)
                return;
            
            // Zones are compared by FriendlyName, so TimeZone is only assigned when a different
            // zone is picked; tapping the current zone just navigates back.
            if (s.FriendlyName != c.TimeZone.FriendlyName)
            {
                c.TimeZone = s;
            }
            NavigationService.GoBack();
        }
    }
}
