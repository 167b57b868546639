/*
 * Lets the user pick a new style for one clock. OnNavigatedTo reads the clock's Guid from the
 * selectedItem query string, binds the page to that shared clock and fills the list with one
 * preview per style. Tapping a preview copies its Type onto the bound clock and returns to the
 * previous page, where the clock shows the new style.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using DalveVo.TileWorldClock.ViewModels;
using DalveVo.TileWorldClockHelper;

namespace DalveVo.TileWorldClock
{
    public partial class EditClockStyle : PhoneApplicationPage
    {
        public EditClockStyle()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            string SelectedItem = "";
            if (this.NavigationContext.QueryString.TryGetValue("selectedItem", out SelectedItem))
            {
                // new Guid throws FormatException when the query value is not a Guid string.
                Guid ID = new Guid(SelectedItem);
                var SelectedClock = App.ViewModel.FindbyGUID(ID);
                this.DataContext = SelectedClock;
                var StyledClocks = new StyledClocksViewModel(SelectedClock);
                MainListBox.ItemsSource = StyledClocks.Clocks;
            }
        }

        private void MainListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var SelectedClock = this.MainListBox.SelectedItem as ClockViewModel;
            var OriginalClock = this.DataContext as ClockViewModel;
            // SelectionChanged can fire with no selected item, and the page may be unbound if the
            // query string had no selectedItem, so both cases return without navigating.
            if (SelectedClock == null || OriginalClock == null)
            {
                return;
            }
            // Assigning Type raises change notifications, and each one saves the whole clock list,
            // so nothing is assigned when the style is unchanged.
            if (SelectedClock.Type != OriginalClock.Type)
            {
                OriginalClock.Type = SelectedClock.Type;
            }
            this.NavigationService.GoBack();
        }
    }
}
