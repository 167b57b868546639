/*
 * Drives the app from end to end through the PhoneTest helpers: start or restart it, find controls
 * by name, tap, select or click app bar items, then check which page Phone.Page shows and what the
 * clock settings hold. Checks on settings go through Stored, which loads them again, so they prove
 * that a change was saved and not only shown. Restart, and Phone.Open(Store) with a new App, check
 * that clocks and choices outlive the process. The expected defaults are the four clocks the
 * helper stores on a first start.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using DalveVo.TileWorldClock;
using DalveVo.TileWorldClock.ViewModels;
using DalveVo.TileWorldClockHelper;
using DalveVo.TimeZoneHelper;
using WindowsPhone;
using Xunit;

namespace TileWorldClock.Tests
{
    /// <summary>
    /// The page jobs, through App, the frame and the pages loaded from their XAML.
    /// </summary>
    public class PageTests : PhoneTest
    {
        /// <summary>
        /// Reloads the settings from storage on each call, so a test sees only what was actually
        /// saved.
        /// </summary>
        private static ClockClass Stored(int Index)
        {
            return Helper.LoadSettings().Clocks[Index];
        }

        /// <summary>
        /// The database zone whose name matches the local zone's past the "(UTC+hh:mm) " prefix,
        /// else Beijing.
        /// </summary>
        private static string LocalZone
        {
            get
            {
                // Substring(12) drops the "(UTC+hh:mm) " prefix, which is 12 characters:
                // "(UTC+08:00) " is 12. LastOrDefault takes the last zone that matches when
                // several share the rest of the name.
                var Local = TimeZoneInfo.Local.DisplayName.Substring(12);
                return tzDatabase.TimeZones.Select(Z => Z.FriendlyName).LastOrDefault(Z => Z.Substring(12) == Local)
                    ?? "(UTC+08:00) Beijing, Chongqing, Hong Kong, Urumqi";
            }
        }

        /// <summary>
        /// Opens the details page by selecting the Index-th clock of the main list. With the
        /// defaults, index 1 is Seattle.
        /// </summary>
        private static void OpenDetails(int Index)
        {
            Start();
            Select("MainListBox", App.ViewModel.Clocks[Index]);
            Assert.IsType<ClockDetails>(Phone.Page);
        }

        [Fact]
        public void FirstStartShowsFourFacesAndTheNextStartTheStoredOnes()
        {
            Start();
            Assert.IsType<MainPage>(Phone.Page);
            var Faces = Find<ListBox>("MainListBox").ItemElements.Cast<Image>().ToList();
            // The third default clock is DigitalWide, hence its 358 width.
            Assert.Equal(new double[] { 173, 173, 358, 173 }, Faces.Select(F => F.Width));
            Assert.All(Faces, F => Assert.NotNull(F.Source));
            var Ids = App.ViewModel.Clocks.Select(C => C.ID).ToList();
            // The IDs after a restart must equal those before, so the restart read the stored
            // clocks instead of making new defaults.
            Restart();
            Assert.Equal(Ids, App.ViewModel.Clocks.Select(C => C.ID));
            Assert.Equal(4, Find<ListBox>("MainListBox").ItemElements.Count);
        }

        [Fact]
        public void TimerRedrawsEveryFaceInANewMinute()
        {
            Start();
            var Before = Find<ListBox>("MainListBox").ItemElements.Cast<Image>().Select(I => I.Source).ToList();
            Phone.Wait(TimeSpan.FromSeconds(1.2));
            var After = Find<ListBox>("MainListBox").ItemElements.Cast<Image>().Select(I => I.Source).ToList();
            // Every face must get a new image source object, not only a redraw of the old one.
            Assert.All(Before.Zip(After), P => Assert.NotSame(P.First, P.Second));
        }

        [Fact]
        public void EmptyListGetsALocalTimeClockOnTheLocalZone()
        {
            new System.Windows.Application();
            // Saving an empty list makes Start find no clocks. The Application is created first
            // because the helper needs one, as in the helper tests.
            Helper.SaveSettings(new ClockSettingListClass());
            Start();
            var Clock = App.ViewModel.Clocks.Single();
            Assert.Equal("Local Time", Clock.Name);
            Assert.Equal(ClockType.AnalogRound1, Clock.Type);
            Assert.Equal(LocalZone, Clock.TimeZone.FriendlyName);
        }

        [Fact]
        public void AddMakesASelectStyleClockOnTheLocalZoneAndOpensIt()
        {
            Start();
            Click("add");
            var Clock = (ClockViewModel)Phone.Page.DataContext;
            Assert.IsType<ClockDetails>(Phone.Page);
            // The new clock is appended to the end of the list and becomes the details page's
            // DataContext.
            Assert.Same(App.ViewModel.Clocks.Last(), Clock);
            Assert.Equal(ClockType.NewClock, Clock.Type);
            Assert.Equal(LocalZone, Clock.TimeZone.FriendlyName);
        }

        [Fact]
        public void DetailsShowTheClockWithPinOnAndRefreshOff()
        {
            OpenDetails(1);
            Assert.Equal("Seattle", ShownText("spClockName"));
            Assert.Equal("(UTC-08:00) Pacific Time (US & Canada)", ShownText("spTimeZone"));
            Assert.Equal("Enabled", Find<ListPicker>("lpIsNameDisplayed").SelectedItem);
            Assert.Equal("Enabled", Find<ListPicker>("lpBackgroundEnabled").SelectedItem);
            var Buttons = Phone.Page.ApplicationBar.Buttons.Cast<ApplicationBarIconButton>().ToList();
            // The three buttons are pin on, refresh off and the third on.
            Assert.Equal(new[] { true, false, true }, Buttons.Select(B => B.IsEnabled));
            Phone.Tap(Find<ListPicker>("lpIsNameDisplayed"));
            // Tapping a picker switches it to expanded mode.
            Assert.Equal(ListPickerMode.Expanded, Find<ListPicker>("lpIsNameDisplayed").ListPickerMode);
        }

        [Fact]
        public void PickingAStylePreviewSetsTheTypeSavesAndGoesBack()
        {
            OpenDetails(1);
            Phone.Tap(Find<StackPanel>("spClockStyle"));
            var Previews = Find<ListBox>("MainListBox");
            // There are nine style previews, and index 6 is Digital1, as the stored type shows.
            Assert.Equal(9, Previews.ItemElements.Count);
            Previews.SelectedIndex = 6;
            Phone.Pump();
            Assert.IsType<ClockDetails>(Phone.Page);
            Assert.Equal(ClockType.Digital1, Stored(1).Type);
        }

        [Fact]
        public void RenamingIsSavedAndShownOnTheDetails()
        {
            OpenDetails(1);
            Phone.Tap(Find<StackPanel>("spClockName"));
            Assert.Equal("Seattle", Find<TextBox>("NameTextBox").Text);
            Find<TextBox>("NameTextBox").Text = "Tokyo";
            // Tapping the clock image confirms the new name and goes back to the details page.
            Phone.Tap(Find<Image>("ClockImage"));
            Assert.IsType<ClockDetails>(Phone.Page);
            Assert.Equal("Tokyo", ShownText("spClockName"));
            Assert.Equal("Tokyo", Stored(1).Name);
        }

        [Fact]
        public void TimeZoneListSelectsTheClocksZoneAndTappingOneSavesIt()
        {
            OpenDetails(1);
            Phone.Tap(Find<StackPanel>("spTimeZone"));
            var Zones = Find<ListBox>("MainListBox");
            Assert.Equal(tzDatabase.WindowsZones.Count, Zones.ItemElements.Count);
            // The zone list opens with the clock's own zone selected.
            Assert.Equal("(UTC-08:00) Pacific Time (US & Canada)", ((WindowsZoneClass)Zones.SelectedItem).FriendlyName);
            // A new TimeZoneClass can stand for the list item because zones compare equal by
            // friendly name. The tap that follows confirms the choice.
            Select("MainListBox", new TimeZoneClass("(UTC+09:00) Osaka, Sapporo, Tokyo"));
            Phone.Tap(Zones);
            Assert.IsType<ClockDetails>(Phone.Page);
            Assert.Equal("(UTC+09:00) Osaka, Sapporo, Tokyo", ShownText("spTimeZone"));
            Assert.Equal("(UTC+09:00) Osaka, Sapporo, Tokyo", Stored(1).TimeZone.FriendlyName);
        }

        [Fact]
        public void PickersChangeAndSaveNameDisplayAndBackground()
        {
            OpenDetails(1);
            Select("lpIsNameDisplayed", "Disabled");
            Select("lpBackgroundEnabled", "Disabled");
            Assert.False(Stored(1).IsNameDisplayed);
            Assert.Equal(ClockBackgroundType.Disabled, Stored(1).BackgroundEnabled);
            Select("lpBackgroundEnabled", "Enabled");
            // Switching back to Enabled must also be saved, not only the first change.
            Assert.Equal(ClockBackgroundType.Enabled, Stored(1).BackgroundEnabled);
            Restart();
            // The restart shows that the picker choice was stored and read back into the view
            // model.
            Assert.False(App.ViewModel.Clocks[1].IsNameDisplayed);
        }

        [Fact]
        public void SettingsAndAboutOpenTheSettingsPage()
        {
            Start();
            Click("settings");
            Assert.IsType<Settings>(Phone.Page);
            Phone.Back();
            Assert.IsType<MainPage>(Phone.Page);
            // About opens the same Settings page as settings.
            Click("about");
            Assert.IsType<Settings>(Phone.Page);
        }

        [Fact]
        public void ActivationLoadsTheClocksOnlyWhenNotLoaded()
        {
            Start();
            Phone.Deactivate();
            Phone.Activate();
            // Activation without a restart must not load the clocks a second time, so the count
            // stays four.
            Assert.Equal(4, App.ViewModel.Clocks.Count);
            Phone.Open(Store);
            new App();
            // After a new App on the reopened store, it is activation that brings back the four
            // stored clocks.
            Phone.Activate();
            Assert.Equal(4, App.ViewModel.Clocks.Count);
        }
    }
}
