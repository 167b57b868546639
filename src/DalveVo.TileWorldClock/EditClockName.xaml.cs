/*
 * Binds the page to the clock whose Guid arrives in the selectedItem query parameter, found
 * through App.ViewModel.FindbyGUID, and a tap on the image returns to the previous page.
 */
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;
using DalveVo.TileWorldClock.ViewModels;

namespace DalveVo.TileWorldClock
{
    public partial class EditClockName : PhoneApplicationPage
    {
        public EditClockName()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            String selectedItem = "";
            if (NavigationContext.QueryString.TryGetValue("selectedItem", out selectedItem))
            {
                // The query value must be in a form the Guid constructor accepts, since no parsing
                // failure is caught here.
                Guid g = new Guid(selectedItem);
                this.DataContext = App.ViewModel.FindbyGUID(g);
            }
        }

        private void Image_Tap(object sender, GestureEventArgs e)
        {
            NavigationService.GoBack();
        }

    }
}
